/*
 * Input pin configuration that adds separate debounce times for the active and inactive
 * transitions, both 0 ms by default.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Contract.Configs;

    public class SensorConfig : IoPinConfigBase, ISensorConfig
    {
        public int InputActiveDebounceMs { get; set; }

        public int InputInactiveDebounceMs { get; set; }

        public SensorConfig() : base()
        {
            Name = "Sensor";
        }
    }
}
