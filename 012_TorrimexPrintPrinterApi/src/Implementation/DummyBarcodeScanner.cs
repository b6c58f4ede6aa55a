/*
 * Stands in for a scanner without touching any hardware. Start always reports success, stop and
 * cleanup do nothing, and SubmitBarcode lets text be injected by hand. Injected text is always
 * raised as a non-GS1 string; the GS1 and disconnect events are never raised here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Print.PrinterApi.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class DummyBarcodeScanner : IDummyBarcodeScanner
    {
        public event EventHandler<Dictionary<AII, string>> OnGs1ValuesReceived;
        public event EventHandler<string> OnNonGs1StringReceived;
        public event EventHandler<string> OnDeviceDisconnected;
        public Task<bool> StartScanner()
        {
            return Task.FromResult(true);
        }

        public void StopScanner()
        { }

        public void SubmitBarcode(string barcode)
        {
            char controlChar = '\u001D';
            string formatted = barcode
                .Replace("\\u001d", controlChar.ToString())
                .Replace("\r", "")
                .Replace(Gs1.EAN128StartCode, "");
            OnNonGs1StringReceived?.Invoke(this, formatted);
        }

        public void Cleanup()
        {
        }
    }
}
