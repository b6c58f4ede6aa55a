/*
 * Tests the battery monitor and the device button service with in-test providers. A test battery
 * provider is set to a percentage and a power source. The monitor must then update its level band,
 * its reader-usable flag and its remaining percentage at once, and raise a stop event that a
 * reader built with that monitor obeys. Button presses from several providers are merged into one
 * KeyEvent stream on the service, and the test waits for them to arrive rather than expecting them
 * at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Hardware.Contract.Provider;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Services;
using Xunit;

namespace Hardware.Tests
{
    public class BatteryAndButtonTests
    {
        /// <summary>
        /// Button codes and press states only need to survive the round trip through
        /// DeviceButtonEventArgs and be read back as the same enum types.
        /// </summary>
        private enum Key
        {
            Trigger = 139,
            Side = 280
        }

        private enum Press
        {
            Down = 0,
            Up = 1
        }

        private class ButtonSource : IDeviceButtonEventProvider
        {
            public event EventHandler<DeviceButtonEventArgs> KeyEvent;

            public void Raise(DeviceType device, Key key, Press press)
            {
                KeyEvent?.Invoke(this, new DeviceButtonEventArgs().SetButtonParams(device, key, press));
            }
        }

        [Fact]
        public async Task BatteryMonitor_StopsAnOperatingReader_WhenTheBatteryRunsLow()
        {
            var battery = new TestBatteryStateProvider();
            var monitor = new BatteryMonitorService(battery);
            var reader = SimulatedUhfReaderTests.NewReader(SimulatedUhfReaderTests.NewSettings(), battery: monitor);
            try
            {
                Assert.True(await reader.ConnectAsync());
                Assert.True(reader.Start());

                // 9% on battery falls in the low band, which on battery forbids reader use, so the
                // monitor stops the running reader without any call to Stop.
                battery.Set(9, PowerSource.Battery);
                Assert.Equal(BatteryLevelState.LowOnBattery, monitor.BatteryLevelState);
                Assert.False(monitor.CanUseRfidReader);
                Assert.False(reader.DeviceOperating);

                // Below the threshold the reader refuses to start.
                Assert.False(reader.Start());
                Assert.Equal(DeviceState.BatteryLow, reader.DeviceOperationalStatus);
            }
            finally
            {
                reader.Dispose();
                monitor.Dispose();
            }
        }

        [Fact]
        public void BatteryMonitor_BandsFollowThresholdsAndPowerSource()
        {
            var battery = new TestBatteryStateProvider();
            var monitor = new BatteryMonitorService(battery);
            var stops = 0;
            monitor.StopDeviceOperatingEvent += (s, e) => stops++;

            // The stops column is a running total, not a count per case: only the two 5% rows
            // raise a stop. 10% on AC stays usable because low on external power still allows the
            // reader, and wireless is banded like battery.
            var cases = new (int percent, PowerSource source, BatteryLevelState state, bool canUse, int stops)[]
            {
                (80, PowerSource.Battery, BatteryLevelState.HasChargeOnBattery, true, 0),
                (10, PowerSource.Ac, BatteryLevelState.LowOnPower, true, 0),
                (5, PowerSource.Usb, BatteryLevelState.CriticalOnPower, false, 1),
                (5, PowerSource.Wireless, BatteryLevelState.CriticalOnBattery, false, 2),
                (11, PowerSource.Ac, BatteryLevelState.HasChargeOnPower, true, 2),
            };
            foreach (var c in cases)
            {
                // Each expectation is read right after Set, so the monitor must react to the
                // provider synchronously.
                battery.Set(c.percent, c.source);
                Assert.Equal(c.state, monitor.BatteryLevelState);
                Assert.Equal(c.canUse, monitor.CanUseRfidReader);
                Assert.Equal(c.stops, stops);
                Assert.Equal(c.percent, monitor.RemainingBatteryPercent);
            }
            monitor.Dispose();
        }

        [Fact]
        public void DeviceButtons_FromSeveralProviders_ReachKeyEventInOrder()
        {
            var service = new DeviceButtonService();
            var first = new ButtonSource();
            var second = new ButtonSource();
            service.RegisterDeviceButtonEventProvider(first);
            service.RegisterDeviceButtonEventProvider(second);
            var received = new ConcurrentQueue<DeviceButtonEventArgs>();
            var failOnce = true;
            service.KeyEvent += (s, e) =>
            {
                // A handler that throws gets the same press again.
                if (failOnce)
                {
                    failOnce = false;
                    throw new InvalidOperationException();
                }
                received.Enqueue(e);
            };

            first.Raise(DeviceType.ChainwayC72, Key.Trigger, Press.Down);
            second.Raise(DeviceType.ZebraHandheldUhf, Key.Side, Press.Up);

            // Both presses must arrive, the first despite the throwing handler, and the C72
            // trigger must stay ahead of the second provider's press.
            Assert.True(TestSupport.WaitFor(() => received.Count == 2));
            Assert.True(received.First().IsEventFromDeviceType(DeviceType.ChainwayC72));
            Assert.Equal(Key.Trigger, received.First().GetButtonCodeAs<Key>());
            Assert.Equal(Press.Up, received.Last().GetButtonStateAs<Press>());
        }
    }
}
