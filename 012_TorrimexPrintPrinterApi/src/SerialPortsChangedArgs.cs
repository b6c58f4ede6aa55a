using System;

namespace Torrimex.Print.PrinterApi
{
    /// <summary>
    /// Provides information about a System.IO.Ports.SerialPort change for a notification event.
    /// </summary>
    public class SerialPortsChangedArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the Torrimex.Print.PrinterApi.SerialPortsChangedArgs class using the specified values.
        /// </summary>
        /// <param name="eventType">An enumeration representing the event that caused the Torrimex.Print.PrinterApi.SerialPortObserver.PortsChanged event.</param>
        /// <param name="serialPorts">An array of device names that represent each serial port's hardware ID, for example the device instance id of a USB device.</param>
        public SerialPortsChangedArgs(SerialPortEventType eventType,
                                      string[] serialPorts)
        {
            // The array is stored by reference, not copied. SerialPortObserver passes the very
            // array it keeps as its current snapshot of SerialPort.GetPortNames(), so changing it
            // here changes what the next check compares against.
            EventType = eventType;
            SerialPorts = serialPorts;
        }

        /// <summary>
        /// Device names on the current machine.
        /// </summary>
        public string[] SerialPorts { get; private set; }

        /// <summary>
        /// An enumeration representing the event that occurred.
        /// </summary>
        public SerialPortEventType EventType { get; private set; }
    }
}
