using Torrimex.Printer.State.Contract;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class BarcodeScanner : IBarcodeScanner
    {
        private readonly IStateMachine<BarcodeScannerSetting> _scannerState;
        private SerialPort _serialPort;

        /// <summary>
        /// Fired when a valid GS1 code is received and parsed.
        /// </summary>
        public event EventHandler<Dictionary<AII, string>> OnGs1ValuesReceived;

        /// <summary>
        /// Fired with the received text, without carriage returns and the EAN128 start code.
        /// </summary>
        public event EventHandler<string> OnNonGs1StringReceived;

        /// <summary>
        /// Fired when the barcode scanner has been unplugged, returns the ComPort the scanner was connected to.
        /// </summary>
        public event EventHandler<string> OnDeviceDisconnected;

        public BarcodeScanner(IStateMachine<BarcodeScannerSetting> scannerState)
        {
            _scannerState = scannerState;
        }

        public async Task<bool> StartScanner()
        {
            //be sure the current streaming is off
            StopScanner();

            var settings = await _scannerState.GetStateCollectionAsync();
            // Only the first stored setting is used; with none, or no ComPort, the scanner stays
            // off and false is returned.
            if (settings.Any() && !string.IsNullOrEmpty(settings[0].ComPort))
            {
                // The port is created only once; a later change of the stored ComPort does not
                // take effect on an existing instance.
                if (_serialPort == null)
                {
                    _serialPort = new SerialPort(settings[0].ComPort, 9600, Parity.None, 8, StopBits.One);
                }

                // StopScanner runs first, so these handlers are attached once even when
                // StartScanner is called repeatedly.
                _serialPort.DataReceived += OnSerialDataReceived;
                SerialPortObserver.PortsChanged += SerialPortObserver_PortsChanged;
                if (!_serialPort.IsOpen)
                {
                    _serialPort.Open();
                }

                try
                {
                    // Drops bytes that arrived before the handlers were attached; a failure here
                    // does not stop the scanner from starting.
                    _serialPort.DiscardInBuffer();
                }
                catch
                { }

                return true;
            }

            return false;
        }

        private void SerialPortObserver_PortsChanged(object sender, SerialPortsChangedArgs e)
        {
            // Raised only when the removal leaves this port's name absent from the reported list,
            // so removing another device does not fire it.
            if (e.EventType == SerialPortEventType.Removal && !e.SerialPorts.Contains(_serialPort.PortName))
            {
                OnDeviceDisconnected?.Invoke(this, _serialPort.PortName);
            }
        }

        private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            var serialPort = sender as SerialPort;
            //The GT05 kept sending an extra /r which the parse wouldn't accept, so we can remove.
            var data = serialPort.ReadExisting();
            // The received chunk is parsed as one code; a scan split across several DataReceived
            // events is parsed piece by piece.
            var parsedData = Gs1.Parse(data.Replace("\r", ""), false);

            //ToDateTime assumes the future GS1AI standard but the old version uses mm/dd/yyyy format, so update these data values.
            var keys = new List<AII>(parsedData.Keys);
            if(keys.Count == 0)
            {
                OnNonGs1StringReceived?.Invoke(this, (data.Replace("\r", "").Replace(Gs1.EAN128StartCode, "")));
                return;
            }

            foreach (var key in keys)
            {
                // Only these AIs are date fields and get converted to date text.
                if (key.AI == Gs1AICode.ProductionDate_YYMMDD || key.AI == Gs1AICode.PackingDate_YYMMDD || key.AI == Gs1AICode.ExpiryDate_YYMMDD)
                {
                    try
                    {
                        parsedData[key] = Gs1.AI.ToDateTime(parsedData[key]).ToString();
                    }
                    catch (Exception)
                    {
                        // A date that does not convert keeps its received text.
                    }
                }
            }
            OnGs1ValuesReceived?.Invoke(this, parsedData);
            // Raised after the GS1 event too, so listeners always receive the raw text.
            OnNonGs1StringReceived?.Invoke(this, (data.Replace("\r", "").Replace(Gs1.EAN128StartCode, "")));
        }

        public void StopScanner()
        {
            if (_serialPort != null)
            {
                // Only the handlers are detached; the port stays open, so a later start reuses it
                // without reopening.
                _serialPort.DataReceived -= OnSerialDataReceived;
                SerialPortObserver.PortsChanged -= SerialPortObserver_PortsChanged;
            }
        }

        /// <summary>
        /// Stops scanning and closes and releases the port; a later start opens a new one.
        /// </summary>
        public void Cleanup()
        {
            StopScanner();
            if (_serialPort?.IsOpen == true)
            {
                _serialPort.Close();
            }

            _serialPort?.Dispose();
            _serialPort = null;
        }
    }
}
