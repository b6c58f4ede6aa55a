using Melvetor.Squid.Hardware.Enum;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class ActuatorEventArgs : System.EventArgs
    {
        /// <summary>
        /// Date and time the event was fired, useful if you are only storing event changes and you need to know when 
        /// the event happened for logging or other purposes
        /// </summary>
        public System.DateTime TimeStamp { get; set; }
        /// <summary>
        /// Port is used for reference in identifying sensors, might be a "Port 1", "Arm 1", "Housing A" ect
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// State is what the current sensor state is, example: true represents lifted, false represents closed
        /// </summary>
        public bool State { get; set; }
        /// <summary>
        /// Unique Id for the actuator being modified
        /// </summary>
        public System.Guid ActuatorId { get; set; }
        /// <summary>
        /// Indicates the current state of the actuator
        /// </summary>
        public GpioStatus Status { get; set; }
        /// <summary>
        /// Optional/convenience parameter that can provide a display name for the acutator
        /// </summary>
        public string Name { get; set; }
    }
}
