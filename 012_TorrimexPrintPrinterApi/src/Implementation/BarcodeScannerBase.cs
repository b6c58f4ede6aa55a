/*
 * Turns raw scanner text into events for subscribers. Carriage returns are stripped and the text
 * is parsed as GS1. Input with no application identifiers raises only the non-GS1 event, with the
 * start code removed and whitespace trimmed. Otherwise production, packing and expiry dates are
 * rewritten as DateTime strings where conversion succeeds, and the GS1 event is raised before the
 * same cleaned raw text. Subclasses report scans through OnScanDataReceived and lost ports through
 * DeviceDisconnected.
 */
using Torrimex.Print.PrinterApi.Contract;
using System;
using System.Collections.Generic;
using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public abstract class BarcodeScannerBase
    {
        public event EventHandler<Dictionary<AII, string>> OnGs1ValuesReceived;
        public event EventHandler<string> OnNonGs1StringReceived;
        public event EventHandler<string> OnDeviceDisconnected;

        protected void OnScanDataReceived(string scannedCode)
        {
            var parsed = Gs1.Parse(scannedCode.Replace("\r", ""));

            // The keys are copied first so that values can be reassigned in the loop below without
            // enumerating the dictionary being changed.
            var aiList = new List<AII>(parsed.Keys);

            if (aiList.Count == 0)
            {
                OnNonGs1StringReceived?.Invoke(this,
                    scannedCode.Replace("\r", "").Replace(Gs1.EAN128StartCode, "").Trim());

                return;
            }

            foreach (var key in aiList)
            {
                if (key.AI == Gs1AICode.ProductionDate_YYMMDD || key.AI == Gs1AICode.PackingDate_YYMMDD || key.AI == Gs1AICode.ExpiryDate_YYMMDD)
                {
                    try
                    {
                        parsed[key] = Gs1.AI.ToDateTime(parsed[key]).ToString();
                    }
                    catch (Exception)
                    {
                        parsed[key] = parsed[key];
                    }
                }
            }

            OnGs1ValuesReceived?.Invoke(this, parsed);
            OnNonGs1StringReceived?.Invoke(this, scannedCode.Replace("\r", "").Replace(Gs1.EAN128StartCode, "").Trim());
        }

        protected void DeviceDisconnected(string portName)
        {
            OnDeviceDisconnected?.Invoke(this, portName);
        }
    }
}
