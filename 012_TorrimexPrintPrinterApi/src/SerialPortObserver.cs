/*
 * Keeps a snapshot of the machine's serial port names and raises PortsChanged when a device
 * arrival or removal reported by WMI leaves a different list. On first use of the class, the
 * static constructor takes the snapshot and starts both watchers. Each watcher event re-reads the
 * port names and compares them with the snapshot under a lock. CleanUp stops and releases the
 * watchers.
 */
using Torrimex.Print.PrinterApi.Extensions;
using System;
using System.IO.Ports;
using System.Linq;
using System.Management;

namespace Torrimex.Print.PrinterApi
{
    /// <summary>
    /// Provides a mechanism to detect and report changes on serial ports.
    /// </summary>
    public static class SerialPortObserver
    {

        private static SerialPort _serialPort;

        static string[] _serialPorts;
        static ManagementEventWatcher arrival;
        static ManagementEventWatcher removal;

        static SerialPortObserver()
        {
            _serialPorts = GetAvailableSerialPorts();
            MonitorDeviceChanges();
        }

        /// <summary>
        /// The body is empty, so a call only runs the static constructor if the class has not been
        /// used yet.
        /// </summary>
        public static void Start()
        {

        }

        public static void CleanUp()
        {
            if (arrival != null)
            {
                arrival.Stop();
                arrival.Dispose();
                // Nulling the fields lets CleanUp run again without touching disposed watchers;
                // monitoring does not restart afterwards because the static constructor runs only
                // once.
                arrival = null;
            }

            if (removal != null)
            {
                removal.Stop();
                removal.Dispose();
                removal = null;
            }
        }

        public static event EventHandler<SerialPortsChangedArgs> PortsChanged;

        private static void MonitorDeviceChanges()
        {
            // A ManagementException is swallowed, so monitoring may be partial or absent and no
            // error reaches the caller.
            try
            {
                // Win32_DeviceChangeEvent EventType 2 is a device arrival and 3 is a removal; any
                // device fires these, not only serial ones.
                var deviceArrivalQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
                var deviceRemovalQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");

                arrival = new ManagementEventWatcher(deviceArrivalQuery);
                removal = new ManagementEventWatcher(deviceRemovalQuery);

                arrival.EventArrived += (o, args) => RaisePortsChangedIfNecessary(SerialPortEventType.Insertion);
                removal.EventArrived += (sender, eventArgs) => RaisePortsChangedIfNecessary(SerialPortEventType.Removal);

                // Start listening for events
                arrival.Start();
                removal.Start();
            }
            catch (ManagementException)
            {
                /* Do Nothing */
            }
        }

        private static void RaisePortsChangedIfNecessary(SerialPortEventType eventType)
        {
            lock (_serialPorts)
            {
                var availableSerialPorts = GetAvailableSerialPorts();
                // SequenceEqual compares in order, so the same ports returned in a different order
                // also count as a change.
                if (!_serialPorts.SequenceEqual(availableSerialPorts))
                {
                    _serialPorts = availableSerialPorts;
                    PortsChanged.Raise(null, new SerialPortsChangedArgs(eventType, _serialPorts));
                }
            }
        }

        public static string[] GetAvailableSerialPorts()
        {
            return SerialPort.GetPortNames();
        }
    }
}
