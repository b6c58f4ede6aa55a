/*
 * Pairs a charge level with battery or external power in one value; zero means Unknown.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum BatteryLevelState
    {
        Unknown = 0,
        CriticalOnBattery = 1,
        CriticalOnPower = 2,
        LowOnBattery = 3,
        LowOnPower = 4,
        HasChargeOnBattery = 5,
        HasChargeOnPower = 6
    }
}
