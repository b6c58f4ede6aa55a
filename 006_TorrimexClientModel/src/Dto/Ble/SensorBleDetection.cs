/*
 * Detection that adds optional temperature, light and acceleration readings to the base fields.
 */
namespace Torrimex.Client.Model.Dto.Ble
{
    public class SensorBleDetection : BleDetectionBase
    {
        public double? TemperatureInCelcius { get; set; }
        public double? LightInLumins { get; set; }
        public double? AccelerationInMetresPerSecond { get; set; }
    }
}
