/*
 * Builds the device service around one simulated device factory and registers a simulated IO
 * device and a simulated UHF reader, each with a control server on its own free port. It connects
 * the devices and then starts them in two separate calls, printing each result. The IO device is
 * then driven by posting input and output changes to its control server while its events are
 * printed. A tag read posted to the reader raises nothing, because the licence service refuses
 * every device. The run ends by stopping, unregistering and disposing both devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Factory;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Factory;
using Melvetor.Squid.Hardware.Mocks;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Hardware.Services;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net.Glue;

namespace Examples
{
    /// <summary>
    /// Melvetor.Squid.Hardware: the device service with a simulated IO device, driven through its
    /// HTTP control server on 127.0.0.1, and a simulated UHF reader that refuses to start because
    /// this program holds no reader licence.
    /// </summary>
    public static class HardwareExample
    {
        /// <summary>
        /// The device service's settings: devices are connected and started by the caller.
        /// </summary>
        private class DeviceServiceConfig : IDeviceServiceConfig
        {
            public bool ConnectOnDeviceCreation => false;
            public bool ContinuallyReconnectToDevice => false;
            public bool StartUponConnect => false;
        }

        /// <summary>
        /// This program has no reader licence, so it grants none.
        /// </summary>
        private class NoLicenceService : ILicenseService
        {
            public bool IsDeviceLicensed() => false;
        }

        public static async Task RunAsync()
        {
            // The container only supplies the log4net-backed ILogService; everything else is built
            // by hand below.
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetLoggingService();
            using (var container = builder.Build())
            using (var http = new HttpClient())
            {
                var log = container.Resolve<ILogService>();
                // Sound, notification and battery state come from mocks, and the licence service
                // is the one defined above, so the reader gets no licence.
                var factory = new SimulatedDeviceFactory(new MockSoundService(), new MockNotifyService(), new NoLicenceService(),
                    new BatteryMonitorService(new MockBatteryStateProvider()), log);
                var devices = new DeviceService(new DeviceServiceConfig(), new List<IDeviceFactory> { factory }, log);

                // Port 1 is the only sensor and the only actuator, and the posts below name PortNo
                // 1 to reach them.
                var ioSettings = new SimulatedIoDeviceSettings
                {
                    ServerPort = Program.FreePort(),
                    SensorSettings = new List<SensorConfig> { new SensorConfig { PortNo = 1 } },
                    ActuatorSettings = new List<ActuatorConfig> { new ActuatorConfig { PortNo = 1 } }
                };
                var io = devices.RegisterDevice<IIoDevice>(ioSettings);
                var readerSettings = new SimulatedUhfReaderSettings { ServerPort = Program.FreePort() };
                var reader = devices.RegisterDevice<IUhfReader>(readerSettings);
                reader.TagObserved += (s, e) => Console.WriteLine($"  tag {e.Tag.TagNumber}");

                // startOperatingOnConnect is false, so connecting does not start anything;
                // starting is left to StartAllDevices on the next line, whose result is printed on
                // its own.
                Console.WriteLine($"Registered {devices.GetDevices().Count()} devices; connected: {await devices.ConnectAllDevices(startOperatingOnConnect: false)}");
                Console.WriteLine($"Start all devices: {devices.StartAllDevices()}");
                Console.WriteLine($"IO device {io.Settings.DeviceName}: operating {io.DeviceOperating}");
                Console.WriteLine($"UHF reader {reader.Settings.DeviceName}: operating {reader.DeviceOperating}, status {reader.DeviceOperationalStatus}");
                Console.WriteLine($"  asked again, reader.Start() returns {reader.Start()}: no licence, no reading");

                // Starting reports each input's current state; listen once that has passed.
                await Task.Delay(300);
                io.SensorStateChange += (s, e) => Console.WriteLine($"  sensor {e.Port} -> {e.Status}");
                io.ActuatorStateChange += (s, e) => Console.WriteLine($"  actuator {e.Port} -> {e.Status}");
                // Both routes get the same body, port 1 set Active: SetGpi for the sensor input
                // and SetGpo for the actuator output.
                foreach (var route in new[] { "SetGpi", "SetGpo" })
                {
                    Console.WriteLine($"POST {route} {{PortNo 1, Active}} to the IO device's control server (port {ioSettings.ServerPort}):");
                    var answer = await http.PostAsync($"http://127.0.0.1:{ioSettings.ServerPort}/{route}", Json("{\"PortNo\":1,\"Status\":\"Active\"}"));
                    // The pause lets the events raised by the post reach the console before the
                    // answer is printed.
                    await Task.Delay(300);
                    Console.WriteLine($"  answered {await answer.Content.ReadAsStringAsync()}");
                }

                Console.WriteLine("POST TagReads to the unlicensed reader's control server:");
                // The body is a JSON array holding one read (EPC, RSSI, antenna number). It is
                // posted while the reader is not operating, to show that nothing gets through.
                var reply = await http.PostAsync($"http://127.0.0.1:{readerSettings.ServerPort}/TagReads", Json("[{\"Epc\":\"E2001\",\"Rssi\":-45,\"AntennaNo\":1}]"));
                await Task.Delay(300);
                Console.WriteLine($"  answered {await reply.Content.ReadAsStringAsync()}, no tag raised: the reader is {reader.DeviceOperationalStatus}");

                Console.WriteLine("Stopping the devices (outputs go off):");
                // The service first stops its devices and then drops them; the device objects are
                // disposed last, by the caller that still holds them.
                devices.StopAllDevices();
                devices.UnRegisterAllDevices();
                io.Dispose();
                reader.Dispose();
            }
        }

        /// <summary>
        /// Every post body is sent as UTF-8 with the application/json content type.
        /// </summary>
        private static StringContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");
    }
}
