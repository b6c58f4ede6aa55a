/*
 * Roles a component can take in a portal rule, numbered implicitly from Antenna as 0 to DeviceNmea
 * as 14.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum PortalRuleComponentType
    {
        Antenna,
        AntennaIn,
        AntennaOut,
        PlaceIn,
        PlaceOut,
        Sensor,
        SensorIn,
        SensorOut,
        Actuator,
        Actuator1,
        Actuator2,
        EventIn,
        EventOut,
        Device,
        DeviceNmea
    }
}
