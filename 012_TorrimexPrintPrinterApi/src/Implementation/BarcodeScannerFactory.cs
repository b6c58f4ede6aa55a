/*
 * Picks a barcode scanner from the first setting held by the injected state machine, and keeps one
 * lazily created instance per scanner type. A local config flag forces the dummy type by
 * overwriting the setting's Type. Wedge scanners get the current synchronization context and a
 * callback that reports whether this process owns the foreground window.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class BarcodeScannerFactory : IBarcodeScannerFactory
    {
        private WedgeBarcodeScanner _wedgeScanner;
        private SerialBarcodeScanner _serialScanner;
        private DummyBarcodeScanner _dummyScanner;
        private readonly IStateMachine<BarcodeScannerSetting> _scannerState;
        private readonly LocalConfigService _configService = new LocalConfigService();

        public BarcodeScannerFactory(IStateMachine<BarcodeScannerSetting> scannerState)
        {
            _scannerState = scannerState;
        }

        public IBarcodeScanner GetBarcodeScanner()
        {
            // The collection must hold at least one setting, since the result is dereferenced
            // below.
            var scannerState = _scannerState.GetStateCollection().FirstOrDefault();

            if (_configService.UseDummyBarcode)
                scannerState.Type = BarcodeScannerType.Dummy;

            switch (scannerState.Type)
            {
                case BarcodeScannerType.Wedge:
                    if (_wedgeScanner == null)
                    {
                        // The SynchronizationContext captured on first creation stays with the
                        // cached instance, even when later calls come from other threads.
                        _wedgeScanner = new WedgeBarcodeScanner(SynchronizationContext.Current, () => IsForegroundWindow(), _scannerState);
                    }
                    return _wedgeScanner;

                case BarcodeScannerType.Serial:
                    if (_serialScanner == null)
                    {
                        _serialScanner = new SerialBarcodeScanner(_scannerState);
                    }
                    return _serialScanner;

                // Any type other than Wedge or Serial, Dummy included, lands here.
                default:
                    if (_dummyScanner == null)
                    {
                        _dummyScanner = new DummyBarcodeScanner();
                    }

                    return _dummyScanner;
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        private static bool IsForegroundWindow()
        {
            var handle = GetForegroundWindow();
            // No foreground window counts as not being in the foreground.
            if (handle == IntPtr.Zero)
                return false;

            GetWindowThreadProcessId(handle, out var processId);

            // This is true only when the foreground window's owning process is this process.
            return (int)processId == Process.GetCurrentProcess().Id;
        }
    }
}
