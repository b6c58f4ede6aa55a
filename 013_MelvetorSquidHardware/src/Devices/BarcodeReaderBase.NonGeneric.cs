/*
 * Routes a barcode scan to GS1 listeners. For symbologies outside NonGs1AiBarcodes, and only when
 * a Gs1BarcodeEvent handler is attached, the scan text has its carriage returns removed and is
 * parsed into GS1 application identifiers. A non-empty parse raises Gs1BarcodeEvent. An empty or
 * null parse raises NonGs1BarcodeEvent with the same arguments. Any exception along the way is
 * logged as a warning and not passed back to the caller.
 */
namespace Melvetor.Squid.Hardware.Devices
{
    using Melvetor.Squid.Contract.Enums;
    using Melvetor.Squid.Logging.Contract;
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Hardware.EventArgs;
    using Melvetor.Squid.Hardware.Model;
    using Melvetor.Squid.Parsers.Gs1;
    using System;
    using System.Collections.Generic;

    public abstract class BarcodeReaderBase
    {
        /// <summary>
        /// Scans of these retail symbologies skip GS1 parsing, so ProcessGs1Barcode raises neither
        /// event for them.
        /// </summary>
        public static HashSet<BarcodeSymbology> NonGs1AiBarcodes = new HashSet<BarcodeSymbology>()
        {
            BarcodeSymbology.EAN_8,
            BarcodeSymbology.EAN_13,
            BarcodeSymbology.UPC_A,
            BarcodeSymbology.UPC_E,
            BarcodeSymbology.UPC_EAN_EXTENSION
        };

        protected readonly ILogService _logService;

        public BarcodeReaderBase(ILogService logService)
        {
            this._logService = logService;
        }

        public event EventHandler<Gs1BarcodeEventArgs> Gs1BarcodeEvent;

        public event EventHandler<BarcodeEventArgs> NonGs1BarcodeEvent;

        protected bool HasGs1EventListeners
        {
            get
            {
                // True when at least one of the two events has a subscriber. False only when both
                // are null or have an empty invocation list.
                return !((this.Gs1BarcodeEvent == null || this.Gs1BarcodeEvent.GetInvocationList().Length == 0) && (this.NonGs1BarcodeEvent == null || this.NonGs1BarcodeEvent.GetInvocationList().Length == 0));
            }
        }

        protected void ProcessGs1Barcode(BcScanResult bcScanResult)
        {
            try
            {
                if (!BarcodeReaderBase.NonGs1AiBarcodes.Contains(bcScanResult.BarcodeSymbology) && this.Gs1BarcodeEvent != null && this.Gs1BarcodeEvent.GetInvocationList().Length != 0)
                {
                    // The raw string goes into the event arguments unchanged, but the parser sees
                    // it with carriage returns removed.
                    Dictionary<Gs1AI, string> gs1AIResults = Gs1BarcodeParser.Parse(bcScanResult?.BarcodeString.Replace("\r", ""), false);
                    Gs1BarcodeEventArgs args = new Gs1BarcodeEventArgs(bcScanResult.BarcodeString, gs1AIResults);
                    if (gs1AIResults != null && gs1AIResults.Count > 0)
                    {
                        this.Gs1BarcodeEvent?.Invoke(this, args);
                    }
                    else
                    {
                        this.NonGs1BarcodeEvent?.Invoke(this, args);
                    }
                }
            }
            catch (Exception ex)
            {
                this._logService.LogMessage("Error processing barcode GS1 handlers", ErrorLevel.Warning, ex);
            }
        }
    }
}
