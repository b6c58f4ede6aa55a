/*
 * Reads barcode scans from the serial port named by the first BarcodeScannerSetting in the state
 * machine and passes each chunk of received text to the base class's OnScanDataReceived.
 * StartScanner opens or reuses the port and attaches the data and port-removal handlers.
 * StopScanner only detaches those handlers, while Cleanup also closes and disposes the port, so
 * the next start creates a new one. Removal of the port raises DeviceDisconnected with its name.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Printer.State.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.PrinterApi.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class SerialBarcodeScanner : BarcodeScannerBase, IBarcodeScanner
    {
        private SerialPort _serialPort;
        private readonly IStateMachine<BarcodeScannerSetting> _scannerState;

        public SerialBarcodeScanner(IStateMachine<BarcodeScannerSetting> scannerState) : base()
        {
            _scannerState = scannerState;
        }

        public async Task<bool> StartScanner()
        {
            //cleanup any serial variables first
            StopScanner();

            var portSettings = await _scannerState.GetStateCollectionAsync();
            // Returns false without touching the port when there are no settings or the first one
            // has no ComPort; any later settings are ignored.
            if (portSettings.Any() && !String.IsNullOrEmpty(portSettings[0].ComPort))
            {
                // An existing port is reused when its name matches. On a name change, Dispose
                // closes it and a new port opens on the new COM name at 9600 baud, 8 data bits, no
                // parity and one stop bit.
                if (_serialPort == null)
                {
                    //a new serial port
                    _serialPort = new SerialPort(portSettings[0].ComPort, 9600, Parity.None, 8, StopBits.One);
                }
                else if (_serialPort.PortName != portSettings[0].ComPort)
                {
                    //close and dispose the old one first
                    StopScanner();
                    _serialPort?.Dispose();
                    //and recreate it
                    _serialPort = new SerialPort(portSettings[0].ComPort, 9600, Parity.None, 8, StopBits.One);
                }

                // Removing the handler before adding it keeps a repeated start from subscribing
                // the same handler twice.
                _serialPort.DataReceived -= OnSerialDataReceived;
                _serialPort.DataReceived += OnSerialDataReceived;

                SerialPortObserver.PortsChanged -= SerialPortObserver_PortsChanged;
                SerialPortObserver.PortsChanged += SerialPortObserver_PortsChanged;

                if (!_serialPort.IsOpen)
                {
                    _serialPort.DtrEnable = true;
                    _serialPort.Open();
                }

                try
                {
                    // Bytes already buffered are dropped, so the first scan reported arrives after
                    // the start; a failure here is ignored and the start still returns true.
                    _serialPort.DiscardInBuffer();
                }
                catch { }

                return true;
            }

            return false;
        }

        private void SerialPortObserver_PortsChanged(object sender, SerialPortsChangedArgs e)
        {
            if (e.EventType == SerialPortEventType.Removal)
            {
                if (!e.SerialPorts.Contains(_serialPort.PortName))
                {
                    this.DeviceDisconnected(_serialPort.PortName);
                }
            }
        }

        private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = sender as SerialPort;
            // ReadExisting returns whatever has arrived so far, so one scan can reach
            // OnScanDataReceived as several chunks, raised on a thread other than the caller's.
            var dataValue = port.ReadExisting();
            OnScanDataReceived(dataValue);
        }

        /// <summary>
        /// Leaves the port open, so StartScanner can reuse it without reopening.
        /// </summary>
        public void StopScanner()
        {
            if (_serialPort != null)
            {
                _serialPort.DataReceived -= OnSerialDataReceived;
                SerialPortObserver.PortsChanged -= SerialPortObserver_PortsChanged;
            }
        }

        public void Cleanup()
        {
            //clean up any current scanning device first if already setup
            try
            {
                StopScanner();
                if (_serialPort?.IsOpen == true)
                {
                    _serialPort.Close();
                }

                _serialPort?.Dispose();
                _serialPort = null;
            }
            catch { }
        }
    }
}
