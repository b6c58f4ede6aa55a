/*
 * Counts a battery state change as running on battery whenever its power source is neither USB nor
 * AC.
 */
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;

namespace Melvetor.Squid.Hardware.Extensions
{
    public static class BatteryMonitorExtensions
    {
        public static bool IsRunningOnBattery(this BatteryStateChangedEventArgs e)
        {
            return e.PowerSource != PowerSource.Usb && e.PowerSource != PowerSource.Ac;
        }
    }
}
