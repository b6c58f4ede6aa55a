/*
 * Reports a fixed battery state of 98 percent, discharging, on battery power; the values never
 * change and BatteryChanged is never raised.
 */
namespace Melvetor.Squid.Hardware.Mocks
{
    using Melvetor.Squid.Hardware.Contract.Devices;
    using Melvetor.Squid.Hardware.Contract.Services;
    using Melvetor.Squid.Hardware.Enum;

    public class MockBatteryStateProvider : IBatteryStateProvider
    {
        public int RemainingChargePercent => 98;

        public BatteryStatus Status => BatteryStatus.Discharging;

        public PowerSource PowerSource => PowerSource.Battery;

        public event BatteryStateChangedEventHandler BatteryChanged;

        public void Dispose()
        {
        }
    }
}
