using Melvetor.Squid.Hardware.Enum;
using System;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class SensorEventArgs : System.EventArgs
    {
        /// <summary>
        /// Date and time the event was fired, useful if you are only storing event changes and you need to know when 
        /// the event happened for logging or other purposes
        /// </summary>
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Port is used for reference in identifying sensors, might be a "Port 1", "Arm 1", "Housing A" ect
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// State is what the current sensor state is, example: true represents "break", false represents "closed"
        /// </summary>
        public bool State { get; set; }
        /// <summary>
        /// Unique Id for the sensor being modified
        /// </summary>
        public Guid SensorId { get; set; }
        /// <summary>
        /// Indicates the current status of the sensor
        /// </summary>
        public GpioStatus Status { get; set; }
        /// <summary>
        /// Optional/convenience parameter that can provide a display name for the sensor
        /// </summary>
        public string Name { get; set; }
    }
}
