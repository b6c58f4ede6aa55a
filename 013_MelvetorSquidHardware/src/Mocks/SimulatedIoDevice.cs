/*
 * Simulates a GPIO input/output device on top of IoDeviceBase, keeping per-port sensor and
 * actuator levels in dictionaries instead of talking to hardware. Connect can start a small HTTP
 * server whose SetGpi and SetGpo POST routes call the public SetGpi and SetGpo methods, so outside
 * tools can flip simulated inputs and outputs. SetGpi records a raw level and raises a raw sensor
 * change, while SetOutputState stores each output write. Calls must run in the order Connect, then
 * Start, then Stop and InternalDisconnect, because Start refuses to run until Connect has set
 * DeviceConnected. SimError and SimLostConnection inject failures.
 */
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Devices;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Services;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Net.Server.Http;
using System.Net;
using Melvetor.Squid.Net.Server.Http.Handlers;

namespace Melvetor.Squid.Hardware.Mocks
{
    public class SimulatedIoDevice : IoDeviceBase<SimulatedIoDeviceSettings>
    {
        /// <summary>
        /// Simulated output levels keyed by port number. The constructor seeds ports 1 to 4,
        /// ApplySettings rebuilds them from configuration, and SetOutputState adds any unknown port
        /// on write.
        /// </summary>
        private Dictionary<int, bool> _simActuators;
        /// <summary>
        /// Simulated raw input levels keyed by port number, where true means high. SetGpi writes
        /// here and adds ports not yet present.
        /// </summary>
        private Dictionary<int, bool> _simSensors;

        /// <summary>
        /// Set only while connected with RunWebServer enabled; InternalDisconnect stops and clears
        /// it.
        /// </summary>
        private SimpleHttpServer _httpServer;

        // Lets you simulate a failure in connection
        bool _canConnect = true;

        public override DeviceType DeviceType => DeviceType.SimulatedIoDevice;

        #region Instantiation and Configuration

        /// <summary>
        /// The value 5000 is passed to the base unchanged. Four ports are seeded in each map so the
        /// maps are usable before settings arrive. Default settings are applied when none were
        /// given, and components are built last, after settings are in place.
        /// </summary>
        public SimulatedIoDevice(SimulatedIoDeviceSettings settings, ILogService logService)
            : base(settings, logService, 5000)
        {
            _simActuators = new Dictionary<int, bool> { { 1, false }, { 2, false }, { 3, false }, { 4, false } };
            _simSensors = new Dictionary<int, bool> { { 1, false }, { 2, false }, { 3, false }, { 4, false } };

            if (_settings == null) //Set some defaults
                ApplySettings(new SimulatedIoDeviceSettings { Id = Guid.Parse("93026c14-1a4d-430a-aca1-17dd4793800c"), DeviceName = "SimulatedIoDevice" });

            BuildComponents();
        }

        /// <summary>
        /// Both maps are cleared and refilled from the configured ports, with every level starting
        /// false, so seeded ports 1 to 4 are dropped unless configured. A duplicate port makes Add
        /// throw and the empty catch swallows it. That map is then filled only up to the duplicate,
        /// and a duplicate among sensors leaves the actuator map untouched.
        /// </summary>
        protected override void ApplySettings() //Actions required when a new settings object is applied
        {
            try
            {
                _simSensors.Clear();
                foreach (var settingsSensorSetting in _settings.SensorSettings)
                {
                    _simSensors.Add(settingsSensorSetting.PortNo, false);
                }

                _simActuators.Clear();
                foreach (var settingsActuatorSetting in _settings.ActuatorSettings)
                {
                    _simActuators.Add(settingsActuatorSetting.PortNo, false);
                }

            }
            catch (Exception) { }
        }
        #endregion

        #region Communication and Control Handling
        /// <summary>
        /// Mimics a hard fault by tearing the connection down before raising the lost-connection
        /// event, so DeviceConnected ends false.
        /// </summary>
        public void SimError()
        {
            InternalDisconnect();
            OnDeviceConnectionLost();
        }

        /// <summary>
        /// Raises the lost-connection event alone, so DeviceConnected and the HTTP server stay as
        /// they are.
        /// </summary>
        public void SimLostConnection()
        {
            OnDeviceConnectionLost();
        }


        /// <summary>
        /// Returns false at once when connection is not allowed. Otherwise it returns the resulting
        /// DeviceConnected value, and any exception is logged and turned into false rather than
        /// rethrown.
        /// </summary>
        protected override bool Connect()
        {
            if (!_connectionAllowed)
            {
                _logService.LogMessage("Connection not allowed, cannot connect to Device '" + Settings.DeviceName + "'.", ErrorLevel.Info);
                return false;
            }

            try
            {
                _logService.LogMessage("Connecting to Device '" + Settings.DeviceName + "'.", ErrorLevel.Info);

                if (_canConnect)
                {
                    if (_settings.RunWebServer)
                    {
                        // The third argument is passed as false, and UseLocalHost chooses the
                        // binding. Both routes take POSTed JSON bodies read as SimulatedGpioState
                        // and reply with a bool.
                        _httpServer = new SimpleHttpServer(_settings.ServerPort, _logService, false, _settings.UseLocalHost);
                        _httpServer.RegisterRequestHandler("SetGpi", new SimpleHttpServerPostJsonRequestHandler<SimulatedGpioState, bool>(OnSetGpi, null, true), "*");
                        _httpServer.RegisterRequestHandler("SetGpo", new SimpleHttpServerPostJsonRequestHandler<SimulatedGpioState, bool>(OnSetGpo, null, true), "*");
                        _httpServer.Start();
                    }
                    else
                    {
                        // Without the web server, a one-second pause stands in for connection
                        // time.
                        Task.Delay(1000).Wait();
                    }
                    DeviceConnected = true;
                }
                else
                {
                    // This branch waits five seconds and then throws, so the catch below logs the
                    // failure and leaves DeviceConnected false.
                    Task.Delay(5000).Wait();
                    throw new Exception("Sim reader connect to allowed");
                }
            }

            catch (Exception ex)
            {
                _logService.LogMessage("Failed to connect to Device '" + Settings.DeviceName + "'.", ErrorLevel.Error, ex);
                DeviceConnected = false;
            }
            _logService.LogMessage(DeviceConnected ? "Device connected: '" + Settings.DeviceName + "'." : "Device not connected: " + Settings.DeviceName + ".", ErrorLevel.Info);
            return DeviceConnected;
        }

        /// <summary>
        /// A missing body and an unknown port both answer false with status 200; true means a
        /// configured sensor took the new state.
        /// </summary>
        private SimpleHttpServerHandlerResponse<bool> OnSetGpi(SimpleHttpServerRequestData<SimulatedGpioState> arg)
        {
            var input = arg.PostData;
            return input != null ? new SimpleHttpServerHandlerResponse<bool>(SetGpi(input.PortNo, input.Status), HttpStatusCode.OK) : new SimpleHttpServerHandlerResponse<bool>(false, HttpStatusCode.OK);
        }

        /// <summary>
        /// Same contract as OnSetGpi, but applied to actuators through SetGpo.
        /// </summary>
        private SimpleHttpServerHandlerResponse<bool> OnSetGpo(SimpleHttpServerRequestData<SimulatedGpioState> arg)
        {
            var input = arg.PostData;
            return input != null ? new SimpleHttpServerHandlerResponse<bool>(SetGpo(input.PortNo, input.Status), HttpStatusCode.OK) : new SimpleHttpServerHandlerResponse<bool>(false, HttpStatusCode.OK);
        }


        /// <summary>
        /// Base teardown runs first. The server is stopped only while DeviceConnected is true, so a
        /// second call does nothing beyond the base step.
        /// </summary>
        protected override void InternalDisconnect()
        {
            base.InternalDisconnect();

            if (DeviceConnected)
            {
                if (_settings.RunWebServer)
                {

                    _httpServer?.Stop();
                    _httpServer = null;
                }
                DeviceConnected = false;
                _logService.LogMessage("Device disconnected: '" + Settings.DeviceName + "'.", ErrorLevel.Info);
            }
        }

        /// <summary>
        /// Does nothing and returns true while already operating. An exception from base.Start is
        /// treated as a lost connection: the device disconnects, raises the event and returns
        /// false.
        /// </summary>
        public override bool Start()
        {
            if (!DeviceConnected)
            {
                _logService.LogMessage("Device '" + Settings.DeviceName + "' not connected, cannot start.", ErrorLevel.Info);
                return false;
            }

            if (DeviceOperating)
            {
                return true;
            }

            try
            {
                _logService.LogMessage("Starting Device '" + Settings.DeviceName + "'.", ErrorLevel.Info);
                UpdateDeviceState(DeviceState.Initialising);
                DeviceOperating = true;

                base.Start();

                return true;
            }
            catch (Exception ex)
            {
                _logService.LogMessage("Error starting the AdamIo ('" + Settings.DeviceName + "'): " + ex.Message, ErrorLevel.Error, ex);
                InternalDisconnect();
                OnDeviceConnectionLost();
            }
            return false;
        }

        /// <summary>
        /// Stopping an idle device is a no-op. DeviceOperating is cleared in the finally once
        /// base.Stop has returned.
        /// </summary>
        public override void Stop()
        {
            if (!DeviceOperating) return;

            UpdateDeviceState(DeviceState.Stopping);
            _logService.LogMessage("Stopping Device '" + Settings.DeviceName + "'.", ErrorLevel.Info);

            base.Stop();

            try //No devices to tell it to stop in simulator
            {
            }
            finally
            {
                DeviceOperating = false;
            }

        }

        /// <summary>
        /// Only records the requested level, adding unseen ports, and always reports success.
        /// </summary>
        protected override bool SetOutputState(ActuatorEventArgs e)
        {
            if (!_simActuators.Keys.Contains(e.Port))
                _simActuators.Add(e.Port, e.State);
            else
                _simActuators[e.Port] = e.State;

            return true;
        }

        /// <summary>
        /// Finds the actuator by port and hands it the logical status; returns false when no
        /// actuator uses that port.
        /// </summary>
        public bool SetGpo(int portNo, GpioStatus status)
        {
            var found = Actuators.FirstOrDefault(s => s.Port == portNo);
            if (found != null)
            {
                found.SetState(status);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false without recording anything when no configured sensor uses portNo.
        /// </summary>
        public bool SetGpi(int portNo, GpioStatus status)
        {
            var found = Sensors.FirstOrDefault(s => s.Port == portNo);
            if (found != null)
            {
                // Converts the logical status into a raw level using the sensor's active state.
                // With ActiveState Low, Active gives false (low) and Inactive gives true (high).
                // With ActiveState High, the two map straight through.
                var state = status == GpioStatus.Active ? found.ActiveState == GpioState.High : found.ActiveState != GpioState.High;
                if (!_simSensors.Keys.Contains((int)(portNo)))
                    _simSensors.Add(portNo, state);
                else
                    _simSensors[portNo] = state;

                // The raw event carries both the level and the requested status.
                OnRawSensorStateChange(new SensorEventArgs { Name = found.Name, Port = portNo, TimeStamp = DateTime.UtcNow, State = state, SensorId = found.Id, Status = status });

                return true;
            }

            return false;
        }


        /// <summary>
        /// Reports each sensor's CurrentState rather than the _simSensors map. State is true for
        /// High, and Status is Active when the current level equals ActiveState. Null entries are
        /// skipped.
        /// </summary>
        protected override void GetAllSensorStates()
        {
            foreach (var sensor in Sensors)
            {
                if (null == sensor)
                    continue;
                var state = sensor.CurrentState == GpioState.High;

                OnSensorStateChange(new SensorEventArgs { Name = sensor.Name, Port = sensor.Port, TimeStamp = DateTime.UtcNow, State = state, SensorId = sensor.Id, Status = sensor.CurrentState == sensor.ActiveState ? GpioStatus.Active : GpioStatus.Inactive });
            }
        }

        /// <summary>
        /// The simulated reboot only logs, and connection and operating state are left unchanged.
        /// </summary>
        public override void RebootDevice()
        {
            _logService.LogMessage("Rebooting device: '" + Settings.DeviceName + "'", ErrorLevel.Info);
        }

        #endregion

    }
}
