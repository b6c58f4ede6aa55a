/*
 * Base for barcode readers that adds GS1 handling on top of a concrete reader's raw BarcodeEvent.
 * ProcessGs1Barcode takes one scan result and parses its text into GS1 application identifiers. It
 * raises Gs1BarcodeEvent when at least one identifier is found, and NonGs1BarcodeEvent otherwise.
 * HasGs1EventListeners can be checked before building a scan result for it. Errors from parsing or
 * from subscribers are logged as warnings and are not rethrown.
 */
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Threading.Tasks;
using Melvetor.Squid.Parsers.Gs1;

namespace Melvetor.Squid.Hardware.Devices
{
    public abstract class BarcodeReaderBase<TSettings> : DeviceBase<TSettings>, IBarcodeReader where TSettings : class, IDeviceSettings
    {
        public event EventHandler<Gs1BarcodeEventArgs> Gs1BarcodeEvent;
        public event EventHandler<BarcodeEventArgs> NonGs1BarcodeEvent;
        public abstract event EventHandler<BarcodeEventArgs> BarcodeEvent;
        public abstract bool UseCamera { get; }

        protected BarcodeReaderBase(TSettings settings, ILogService logService) : base(settings, logService)
        {
        }

        /// <summary>
        /// True when either event has at least one subscriber; a null event counts as none.
        /// </summary>
        protected bool HasGs1EventListeners => (Gs1BarcodeEvent?.GetInvocationList().Length > 0 || NonGs1BarcodeEvent?.GetInvocationList().Length > 0);

        protected void ProcessGs1Barcode(BcScanResult bcScanResult)
        {
            try
            {
                // Parsing runs only for symbologies outside NonGs1AiBarcodes, and only when
                // Gs1BarcodeEvent has a subscriber, so without one NonGs1BarcodeEvent is not
                // raised either.
                if (!BarcodeReaderBase.NonGs1AiBarcodes.Contains(bcScanResult.BarcodeSymbology)
                    && Gs1BarcodeEvent != null && Gs1BarcodeEvent.GetInvocationList().Length > 0)
                {
                    // Carriage returns are stripped so they never reach the parser or the parsed
                    // values.
                    var gs1AiList = Gs1BarcodeParser.Parse(bcScanResult?.BarcodeString.Replace("\r", ""));
                    var gs1EventArgs = new Gs1BarcodeEventArgs(bcScanResult.BarcodeString, gs1AiList);
                    if (gs1AiList != null && gs1AiList.Count > 0)
                    {

                        Gs1BarcodeEvent?.Invoke(this, gs1EventArgs);

                    }
                    else
                    {
                        // Normally an empty GS1 list can mean the data is invalid, but
                        // we shouldn't be doing edge case validation in the barcode reader.
                        NonGs1BarcodeEvent?.Invoke(this, gs1EventArgs);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception here, including one thrown by a subscriber, stops at this point
                // and never reaches the caller.
                _logService.LogMessage("Error processing barcode GS1 handlers", ErrorLevel.Warning, e);
            }
        }

        public abstract void ReadBarcode();
        public abstract Task<string> ReadSingleBarcode();
    }
}
