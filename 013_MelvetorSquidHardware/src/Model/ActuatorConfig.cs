/*
 * Pin configuration for actuators, adding FailsafeState to the shared IoPinConfigBase fields.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Enum;

    public class ActuatorConfig : IoPinConfigBase, Contract.Configs.IActuatorConfig
    {
        public GpioStatus FailsafeState { get; set; }

        /// <summary>
        /// Replaces the default name "Sensor" inherited from the base class.
        /// </summary>
        public ActuatorConfig() : base()
        {
            Name = "Actuator";
        }
    }
}
