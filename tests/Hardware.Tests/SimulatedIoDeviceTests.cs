/*
 * Tests the simulated IO device through its HTTP control server on a free local port and through
 * direct calls. StartedDeviceAsync subscribes to sensor and actuator events before connecting,
 * then waits for the device to operate and for the start-up sensor reports. It then empties the
 * queue so each test sees only its own events. The tests cover active-high and active-low ports,
 * where State is the line level and Status the logical state. They also check outputs resetting on
 * Stop, refusals for unknown ports or a stopped device, and sensor debounce.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Extensions;
using Melvetor.Squid.Hardware.Mocks;
using Melvetor.Squid.Hardware.Model;
using Xunit;

namespace Hardware.Tests
{
    public class SimulatedIoDeviceTests
    {
        /// <summary>
        /// With no sensors given, one sensor on port 1 is used; actuator 2 has ActiveState false,
        /// making it active low, which the tests rely on.
        /// </summary>
        internal static SimulatedIoDeviceSettings NewSettings(params SensorConfig[] sensors)
        {
            return new SimulatedIoDeviceSettings
            {
                UseLocalHost = true,
                ServerPort = TestSupport.FreePort(),
                SensorSettings = sensors.Length > 0 ? sensors.ToList() : new List<SensorConfig> { new SensorConfig { PortNo = 1 } },
                ActuatorSettings = new List<ActuatorConfig> { new ActuatorConfig { PortNo = 1 }, new ActuatorConfig { PortNo = 2, ActiveState = false } }
            };
        }

        private static async Task<(SimulatedIoDevice, ConcurrentQueue<SensorEventArgs>, ConcurrentQueue<ActuatorEventArgs>)> StartedDeviceAsync(SimulatedIoDeviceSettings settings)
        {
            var device = new SimulatedIoDevice(settings, TestSupport.NewLog());
            var sensorEvents = new ConcurrentQueue<SensorEventArgs>();
            var actuatorEvents = new ConcurrentQueue<ActuatorEventArgs>();
            // Handlers are attached before ConnectAsync so the sensor reports made on start are
            // captured and can be drained.
            device.SensorStateChange += (s, e) => sensorEvents.Enqueue(e);
            device.ActuatorStateChange += (s, e) => actuatorEvents.Enqueue(e);
            Assert.True(await device.ConnectAsync(startOperatingOnConnect: true));
            Assert.True(TestSupport.WaitFor(() => device.DeviceOperating));
            // Starting reports each sensor's current (inactive) state.
            Assert.True(TestSupport.WaitFor(() => sensorEvents.Count >= settings.SensorSettings.Count));
            while (sensorEvents.TryDequeue(out _))
            {
            }
            return (device, sensorEvents, actuatorEvents);
        }

        [Fact]
        public async Task HttpControlServer_SetsGpiAndGpo_AndStopSwitchesOutputsOff()
        {
            var settings = NewSettings();
            var (device, sensorEvents, actuatorEvents) = await StartedDeviceAsync(settings);
            try
            {
                // On active-high port 1, active status means a high line, so State is true.
                Assert.Equal("true", await TestSupport.PostJsonAsync(settings.ServerPort, "SetGpi", new { PortNo = 1, Status = GpioStatus.Active }));
                Assert.True(TestSupport.WaitFor(() => sensorEvents.Any(e => e.Port == 1 && e.Status == GpioStatus.Active && e.State)));
                Assert.True(device.Sensors.Single().IsActive);

                // Output 2 is active low: active drives the line low.
                Assert.Equal("true", await TestSupport.PostJsonAsync(settings.ServerPort, "SetGpo", new { PortNo = 2, Status = GpioStatus.Active }));
                Assert.True(TestSupport.WaitFor(() => actuatorEvents.Any(e => e.Port == 2 && e.Status == GpioStatus.Active && !e.State)));
                // Port 9 has no actuator, so the server answers false.
                Assert.Equal("false", await TestSupport.PostJsonAsync(settings.ServerPort, "SetGpo", new { PortNo = 9, Status = GpioStatus.Active }));

                while (actuatorEvents.TryDequeue(out _))
                {
                }
                // Stop drives every output to inactive, so active-low port 2 goes back to a high
                // line.
                device.Stop();
                Assert.False(device.DeviceOperating);
                Assert.Contains(actuatorEvents, e => e.Port == 2 && e.Status == GpioStatus.Inactive && e.State);

                // Outputs are refused while the device is not operating.
                while (actuatorEvents.TryDequeue(out _))
                {
                }
                device.SetActuatorState(1, GpioStatus.Active);
                Assert.Empty(actuatorEvents);
            }
            finally
            {
                device.Dispose();
            }
        }

        [Fact]
        public async Task SensorDebounce_DropsShortPulses_AndPassesHeldChanges()
        {
            // Port 1 debounces both edges by 1500 ms; port 2 has no debounce and is active low.
            var settings = NewSettings(
                new SensorConfig { PortNo = 1, InputActiveDebounceMs = 1500, InputInactiveDebounceMs = 1500 },
                new SensorConfig { PortNo = 2, ActiveState = false });
            var (device, sensorEvents, _) = await StartedDeviceAsync(settings);
            try
            {
                // A pulse shorter than the debounce time raises nothing.
                device.SetGpi(1, GpioStatus.Active);
                await Task.Delay(100);
                device.SetGpi(1, GpioStatus.Inactive);
                // 1700 ms covers the whole 1500 ms window after the pulse; since the line went
                // back to inactive first, no change survives.
                await Task.Delay(1700);
                Assert.Empty(sensorEvents);

                // A change held past the debounce time is raised once.
                device.SetGpi(1, GpioStatus.Active);
                // After 100 ms of the 1500 ms window nothing is raised yet; the event comes only
                // once the level has been held the full time.
                await Task.Delay(100);
                Assert.Empty(sensorEvents);
                Assert.True(TestSupport.WaitFor(() => sensorEvents.Count == 1));
                Assert.Equal(GpioStatus.Active, sensorEvents.Single().Status);

                // An active-low input without debounce passes at once, active on a low line.
                device.SetGpi(2, GpioStatus.Active);
                // Checked without waiting, so an undebounced input raises its event within SetGpi.
                Assert.Contains(sensorEvents, e => e.Port == 2 && e.Status == GpioStatus.Active && !e.State);
            }
            finally
            {
                device.Dispose();
            }
        }
    }
}
