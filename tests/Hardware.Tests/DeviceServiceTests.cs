/*
 * Tests DeviceService over a single simulated-device factory. Devices are registered from settings
 * and looked up by id, interface, device type or name. They are connected and started as a group,
 * their sensors, actuators and antennas are found by id, and each release or unregistration raises
 * a matching registration event. The service does not dispose devices, so every test disposes them
 * itself in finally. A config with ConnectOnDeviceCreation and StartUponConnect makes the service
 * connect and start a device on registration without further calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Factory;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Factory;
using Melvetor.Squid.Hardware.Mocks;
using Melvetor.Squid.Hardware.Services;
using Xunit;

namespace Hardware.Tests
{
    public class DeviceServiceTests
    {
        /// <summary>
        /// All flags default to false, so a service built without a config only registers devices
        /// and leaves connecting and starting to the test.
        /// </summary>
        private class ServiceConfig : IDeviceServiceConfig
        {
            public bool ConnectOnDeviceCreation { get; set; }
            public bool ContinuallyReconnectToDevice { get; set; }
            public bool StartUponConnect { get; set; }
        }

        private static DeviceService NewService(ServiceConfig config = null)
        {
            var log = TestSupport.NewLog();
            // MockLicenseService is the code's own test double: it licenses every device.
            var factory = new SimulatedDeviceFactory(new MockSoundService(), new MockNotifyService(), new MockLicenseService(),
                new BatteryMonitorService(new MockBatteryStateProvider()), log);
            // Only this one factory is listed, so any device type it cannot build resolves to
            // null.
            return new DeviceService(config ?? new ServiceConfig(), new List<IDeviceFactory> { factory }, log);
        }

        [Fact]
        public async Task RegisterConnectStartStopRelease_WithComponentLookUps()
        {
            var service = NewService();
            var events = new List<DeviceRegistrationEventArgs>();
            service.DeviceRegistrationEvent += (s, e) => events.Add(e);
            var ioSettings = SimulatedIoDeviceTests.NewSettings();
            var readerSettings = SimulatedUhfReaderTests.NewSettings();
            var io = service.RegisterDevice<IIoDevice>(ioSettings);
            var reader = service.RegisterDevice(readerSettings) as IUhfReader;
            try
            {
                Assert.IsType<SimulatedIoDevice>(io);
                Assert.IsType<SimulatedUhfReader>(reader);
                Assert.Same(io, service.Resolve<IIoDevice>(ioSettings.Id));
                Assert.Same(reader, service.Resolve<IUhfReader>());
                Assert.Same(reader, service.Resolve(DeviceType.SimulatedUhfReader));
                Assert.True(service.IsAvailable<IUhfReader>(readerSettings.DeviceName));

                // Connecting without starting lets StartAllDevices be checked on its own.
                Assert.True(await service.ConnectAllDevices(startOperatingOnConnect: false));
                Assert.True(service.StartAllDevices());
                Assert.True(io.DeviceOperating && reader.DeviceOperating);

                // Sensors, actuators and antennas are found across all devices by id.
                Assert.Equal(2, service.GetAllSensors().Count);
                // The IO settings give 1 sensor and 2 actuators, and the reader settings give 1
                // sensor, 1 actuator and 2 antennas, so the totals are 2 sensors, 3 actuators and
                // 2 antennas.
                Assert.Equal(3, service.GetAllActuators().Count);
                Assert.Equal(2, service.GetAllAntennas().Count);
                var antenna = reader.Antennas.First();
                Assert.Same(antenna, service.GetAntennaById(readerSettings.AntennaSettings[0].Id));
                Assert.Same(io.Sensors.Single(), service.GetSensorById(ioSettings.SensorSettings[0].Id));
                Assert.Same(io.Actuators.First(), service.GetActuatorById(ioSettings.ActuatorSettings[0].Id));
                Assert.Equal(2, service.GetActuatorListById(ioSettings.ActuatorSettings.Select(a => a.Id)).Count());

                service.StopAllDevices();
                Assert.False(io.DeviceOperating || reader.DeviceOperating);

                // Release disconnects and unregisters the reader, raising the first Unregistered
                // event; UnRegisterAllDevices raises the second for the IO device.
                Assert.True(service.Release(readerSettings.Id));
                Assert.False(service.IsAvailable(readerSettings.Id));
                Assert.False(reader.IsConnected());
                Assert.True(service.UnRegisterAllDevices());
                Assert.Empty(service.GetDevices());
                Assert.Equal(new[] { DeviceRegistrationEventArgs.RegistrationAction.Registered, DeviceRegistrationEventArgs.RegistrationAction.Registered,
                    DeviceRegistrationEventArgs.RegistrationAction.Unregistered, DeviceRegistrationEventArgs.RegistrationAction.Unregistered },
                    events.Select(e => e.Action));
            }
            finally
            {
                io.Dispose();
                reader.Dispose();
            }
        }

        [Fact]
        public void Resolve_ReappliesSettings_AndReturnsNullForWhatNoFactoryMakes()
        {
            var service = NewService();
            try
            {
                var settings = SimulatedIoDeviceTests.NewSettings();
                // With no device of this id yet, Resolve creates and registers one from the
                // settings.
                var io = service.Resolve<IIoDevice>(settings);
                var renamed = (SimulatedIoDeviceSettings)settings.Clone();
                renamed.DeviceName = "Renamed";
                // The clone keeps the same Id, so the existing device is returned and the new
                // settings are applied to it instead of a second device being created.
                Assert.Same(io, service.Resolve<IIoDevice>(renamed));
                Assert.Equal("Renamed", io.Settings.DeviceName);

                // A reader type with IO settings, or a device type no factory builds, gives null.
                Assert.Null(service.Resolve<IUhfReader>(SimulatedIoDeviceTests.NewSettings()));
                Assert.Null(service.Resolve(DeviceType.SpeedwayRx20));
                Assert.Null(service.Resolve(Guid.NewGuid()));
                // Only the first IO device is registered; the null lookups added nothing.
                Assert.Single(service.GetDevices());
            }
            finally
            {
                service.GetDevices().ToList().ForEach(d => d.Dispose());
            }
        }

        [Fact]
        public void ServiceConfig_ConnectsAndStartsDevicesAsTheyAreCreated()
        {
            var service = NewService(new ServiceConfig { ConnectOnDeviceCreation = true, StartUponConnect = true });
            try
            {
                var io = service.RegisterDevice(SimulatedIoDeviceTests.NewSettings());
                // Connecting and starting may finish after RegisterDevice returns, so the test
                // polls for DeviceOperating.
                Assert.True(TestSupport.WaitFor(() => io.DeviceOperating));
                Assert.True(service.IsAvailable());
            }
            finally
            {
                service.GetDevices().ToList().ForEach(d => d.Dispose());
            }
        }
    }
}
