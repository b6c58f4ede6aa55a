/*
 * Lists battery charging states without explicit values, so Charging is zero.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum BatteryStatus
    {
        Charging,
        Discharging,
        Full,
        NotCharging,
        Unknown
    }
}
