/*
 * Simulates a UHF RFID reader so that tag reads and GPIO changes can be produced without hardware.
 * Tags come from two sources, each driven by its own one-shot timer that rearms itself only while
 * DeviceOperating is true. One source is a fixed set of tags raised every 500 ms. The other is a
 * timed sequence of tag groups replayed in a loop, loaded from a comma-delimited file or a list of
 * reads. When RunWebServer is set, Connect also starts an HTTP server whose POST handlers inject
 * tag reads and set inputs or outputs, and InternalDisconnect stops it again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Devices;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Lite.Files;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Server.Http;
using Melvetor.Squid.Net.Server.Http.Handlers;

namespace Melvetor.Squid.Hardware.Mocks
{
    /// <summary>
    /// Reader, read, write and filter operations return fixed results without touching any tag, so
    /// only inventory events and GPIO are simulated.
    /// </summary>
    public class SimulatedUhfReader : UhfReaderBase<SimulatedUhfReaderSettings>, IUhfReader, ISimulatedUhfReader, IHandheldUhfReader, IFixedUhfReader
    {
        /// <summary>
        /// Read by Connect; when false, the next connection attempt waits and then fails, letting
        /// callers test their connection-failure handling.
        /// </summary>
        private bool _canConnect = true;

        /// <summary>
        /// Start with ports 1 to 4 set to false; SetOutputState and SetGpi add any other port on
        /// first use.
        /// </summary>
        private Dictionary<int, bool> _simActuators;
        private Dictionary<int, bool> _simSensors;
        private Timer _periodicSimTagEventTimer;
        /// <summary>
        /// Keyed by tag number, so adding a tag whose number is already present replaces it even if
        /// the antenna differs.
        /// </summary>
        private ConcurrentDictionary<string, UhfTag> _periodicSimulatedTags;
        /// <summary>
        /// Delay in milliseconds between two rounds of periodic tag events.
        /// </summary>
        private int _simTagEventTimerInterval = 500;

        /// <summary>
        /// Index of the next group to replay; wraps to 0 after the last group.
        /// </summary>
        private int _sequencePosition;
        private List<SimulatedTagGroup> _simulatedTagSequence;
        private Timer _sequenceTimer;
        /// <summary>
        /// Guards _simulatedTagSequence and _sequencePosition, which the sequence timer callback
        /// reads from a thread-pool thread.
        /// </summary>
        private readonly object _sequenceLock = new object();
        private SimpleHttpServer _httpServer;

        /// <summary>
        /// These defaults are copied into the instance MaxPowerDbm and MinPowerDbm when each reader
        /// is created.
        /// </summary>
        public static double MaxReaderPowerDbm { get; private set; } = 32.5;
        public static double MinReaderPowerDbm { get; private set; } = 10;

        public override DeviceType DeviceType => DeviceType.SimulatedUhfReader;

        public override double MaxPowerDbm { get; protected set; } = MaxReaderPowerDbm;

        public override double MinPowerDbm { get; protected set; } = MinReaderPowerDbm;

        public override int AvailableAntennas { get; protected set; } = 4;

        #region Start / Stop

        public SimulatedUhfReader(SimulatedUhfReaderSettings settings,
            ISoundService soundService,
            INotifyService notifyService,
            ILicenseService licenseService,
            IBatteryMonitorService batteryMonitorService,
            ILogService logService) :
            base(settings, soundService, notifyService, licenseService, batteryMonitorService, logService)
        {
            // Both timers below are created with the single-callback constructor, so neither fires
            // until Change arms it.
            _simActuators = new Dictionary<int, bool> { { 1, false }, { 2, false }, { 3, false }, { 4, false } };
            _simSensors = new Dictionary<int, bool> { { 1, false }, { 2, false }, { 3, false }, { 4, false } };
            _periodicSimulatedTags = new ConcurrentDictionary<string, UhfTag>();
            _simulatedTagSequence = new List<SimulatedTagGroup>();
            _periodicSimTagEventTimer = new Timer(OnPeriodicSimTagEventTimer);
            _sequencePosition = 0;
            _sequenceTimer = new Timer(OnSequenceSimTagEventTimer);

            // With no settings supplied, a default settings object with a fixed Id and device name
            // is applied.
            if (_settings == null)
            {
                ApplySettings(new SimulatedUhfReaderSettings
                {
                    Id = Guid.Parse("93026c14-1a4d-430a-aca1-17dd4793800c"),
                    DeviceName = "SimulatedUhfReader"
                });
            }

            BuildComponents();
        }

        public override Task<string> ReadTagMemoryAsync(UhfRfidMemoryBank memBank, ushort wordPointer, ushort wordCount, string targetEpc, string accessPassword = null, int operationTimeoutMs = 5000)
        {
            return Task.FromResult("");
        }

        public override Task<UhfTagOpResult> ProgramTagMemoryAsync(UhfRfidMemoryBank memBank, ushort wordPointer, string hexString, string targetEpc, string accessPassword = null, int operationTimeoutMs = 5000)
        {
            return Task.FromResult(UhfTagOpResult.NonspecificReaderError);
        }

        /// <summary>
        /// Takes effect on the next timer tick; the timer is not rearmed here.
        /// </summary>
        public void ResetSimSequence()
        {
            _sequencePosition = 0;
        }

        /// <summary>
        /// The file stream is disposed when the load finishes or throws.
        /// </summary>
        public void LoadSimulationDataFromFile(string filePath)
        {
            using (var fileStream = File.OpenRead(filePath))
            {
                LoadSimulationDataFromFile(fileStream);
            }
        }

        /// <summary>
        /// Disposing the StreamReader also closes the passed stream, so callers should not use the
        /// stream afterwards.
        /// </summary>
        public void LoadSimulationDataFromFile(Stream stream)
        {
            using (var rdr = new StreamReader(stream))
            {
                var reads = new List<SimulatedTagRead>();

                var snrFile = DynamicDelimitedFileStream.Load(rdr, ',');

                foreach (DynamicDelimitedFileRow row in snrFile)
                {
                    var read = new SimulatedTagRead(row);
                    reads.Add(read);
                }

                UploadSimulatedTagSequence(reads);
            }
        }

        /// <summary>
        /// Reads are sorted by timestamp and bucketed into 50 ms windows, each measured from the
        /// first read in the window. For reads at 0, 20, 49, 60 and 130 ms, group A holds 0, 20 and
        /// 49 with NextTagInterval 60. Group B holds 60 with NextTagInterval 70 (130 − 60), and
        /// group C holds 130 with the default 50. simTags must hold at least one read, since
        /// First() throws on an empty sequence.
        /// </summary>
        public void UploadSimulatedTagSequence(List<SimulatedTagRead> simTags)
        {
            lock (_sequenceLock)
            {
                _simulatedTagSequence.Clear();
            }

            var orderedReads = simTags.OrderBy(t => t.TimestampMs);

            var timeGroup = 50;
            var timestamp = orderedReads.First().TimestampMs;

            var currentTagGroup = new SimulatedTagGroup();

            foreach (var tag in orderedReads)
            {
                // The antenna is matched by port number; when no antenna setting matches, the
                // reader's own Id is used.
                var ant = _settings?.AntennaSettings.FirstOrDefault(x => x.PortNo == tag.AntennaNo);
                var antId = ant?.Id  ?? Settings.Id;
                var antName = (ant?.Name).ToString($"Ant {tag.AntennaNo}");

                // Within the window, repeats of the same EPC on the same antenna are merged into
                // one tag through UpdateBufferTag instead of being added again.
                if (tag.TimestampMs < timestamp + timeGroup)
                {
                    var theTag = currentTagGroup.Tags.FirstOrDefault(t => t.TagNumber == tag.Epc && t.AntennaNo == tag.AntennaNo);

                    if (theTag != null)
                    {
                        theTag.UpdateBufferTag(tag.Rssi);
                    }
                    else
                    {
                        currentTagGroup.Tags.Add(new UhfTag(tag.Epc, tag.Rssi, tag.AntennaNo, tag.Tid, tag.Pc)
                        {
                            AntennaId = antId,
                            AntennaName = antName
                        });
                    }
                }
                else
                {
                    //add ms between this tag and the previous sequence
                    currentTagGroup.NextTagInterval = (int)(tag.TimestampMs - timestamp);
                    // The finished group is stored, and the read that crossed the window starts a
                    // new group and becomes the new window start.
                    lock (_sequenceLock)
                    {
                        _simulatedTagSequence.Add(currentTagGroup);
                    }

                    currentTagGroup = new SimulatedTagGroup();
                    currentTagGroup.Tags.Add(new UhfTag(tag.Epc, tag.Rssi, tag.AntennaNo, tag.Tid, tag.Pc)
                    {
                        AntennaId = antId,
                        AntennaName = antName
                    });
                    timestamp = tag.TimestampMs;
                }
            }

            // The last group has no following read, so it gets the 50 ms window as its delay
            // before the loop wraps back to the first group.
            if (currentTagGroup.Tags.Count > 0)
            {
                currentTagGroup.NextTagInterval = timeGroup;
                lock (_sequenceLock)
                {
                    _simulatedTagSequence.Add(currentTagGroup);
                }
            }

            lock (_sequenceLock)
            {
                // A position left over from a longer previous sequence would index past the end of
                // the new list, so it is reset to 0.
                if (_sequencePosition >= _simulatedTagSequence.Count)
                {
                    _sequencePosition = 0;
                }

                if (DeviceOperating)
                {
                    // If reading is already running, the timer is rearmed from the current position,
                    // which goes back to the first group when it lies past the end of the new list.
                    _sequenceTimer.Change(_simulatedTagSequence[_sequencePosition].NextTagInterval, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Strips everything up to and including the first 'x' when that 'x' is not the first
        /// character. For example, "0x1A2B" gives "1A2B", while "x12" is returned unchanged because
        /// its index is 0.
        /// </summary>
        internal static string GetTagNo(string input)
        {
            if (input.IndexOf('x') > 0)
            {
                return input.Substring(input.IndexOf('x') + 1, input.Length - (input.IndexOf('x') + 1));
            }

            return input;
        }

        /// <summary>
        /// Converts seconds to whole milliseconds, so "1.25" gives 1250; text that double.Parse
        /// rejects under the current culture gives 0.
        /// </summary>
        internal static long GetTimeStamp(string input)
        {
            try
            {
                return (long)(double.Parse(input) * 1000);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Text that cannot be parsed gives a default of -48.
        /// </summary>
        internal static double GetRssi(string input)
        {
            try
            {
                return double.Parse(input);
            }
            catch
            {
                return -48;
            }
        }

        /// <summary>
        /// Text that cannot be parsed gives antenna 1.
        /// </summary>
        internal static int GetAntennaNo(string input)
        {
            try
            {
                return int.Parse(input);
            }
            catch
            {
                return 1;
            }
        }

        #endregion

        #region SimTags

        /// <summary>
        /// Runs on a thread-pool thread. It takes the current group under the lock, then raises
        /// events outside it so handlers never run while the lock is held. Afterwards it advances
        /// the position, wrapping to 0 after the last group. With three groups, replay goes 0, 1,
        /// 2, 0 and so on. The timer is then rearmed with the delay stored on the group just
        /// raised.
        /// </summary>
        private void OnSequenceSimTagEventTimer(object state)
        {
            SimulatedTagGroup tagGroup;
            lock (_sequenceLock)
            {
                // An empty sequence stops the loop here without rearming, so replay resumes only
                // when the timer is armed again elsewhere.
                if (_simulatedTagSequence.Count == 0)
                {
                    return;
                }

                if (_sequencePosition >= _simulatedTagSequence.Count)
                {
                    _sequencePosition = 0;
                }

                tagGroup = _simulatedTagSequence[_sequencePosition];
            }

            tagGroup.Tags.ForEach(t =>
            {
                // Each event gets a fresh UhfTag, so handlers never receive the instance stored in
                // the group.
                var uhfTag = new UhfTag(t.TagNumber, t.Rssi, t.AntennaNo, t.Tid, t.Pc, t.Crc, t.UserMemory, t.ReadCount)
                {
                    AntennaId = t.AntennaId,
                    AntennaName = t.AntennaName
                };

                var te = new TagEventArgs(uhfTag);

                RaiseTagFoundEvent(te);
            });

            lock (_sequenceLock)
            {
                if (_sequencePosition >= _simulatedTagSequence.Count - 1)
                {
                    _sequencePosition = 0;
                }
                else
                {
                    _sequencePosition++;
                }
            }

            if (DeviceOperating)
            {
                _sequenceTimer.Change(tagGroup.NextTagInterval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Copies the dictionary to a list first, so tags added or removed by other threads during
        /// a round do not change the set being raised.
        /// </summary>
        private void OnPeriodicSimTagEventTimer(object state)
        {
            _periodicSimulatedTags.ToList().ForEach(t =>
            {
                var uhfTag = new UhfTag(t.Value.TagNumber, t.Value.Rssi, t.Value.AntennaNo, t.Value.Tid, t.Value.Pc, t.Value.Crc, t.Value.UserMemory, t.Value.ReadCount)
                {
                    AntennaId = Settings.Id,
                    AntennaName = t.Value.AntennaName
                };

                var te = new TagEventArgs(uhfTag);
                RaiseTagFoundEvent(te);
            });

            // The timer rearms only while reading, so StopReadingInternal ends the cycle by
            // clearing DeviceOperating.
            if (DeviceOperating)
            {
                _periodicSimTagEventTimer.Change(_simTagEventTimerInterval, Timeout.Infinite);
            }
        }

        public List<UhfTag> GetSimulatedTagsList()
        {
            return _periodicSimulatedTags.Select(t => t.Value).ToList();
        }

        /// <summary>
        /// adds a tag to be read periodically on this mocked up reader.
        /// </summary>
        public void AddSimulatedTag(string tagNo, double rssi, int antNo)
        {
            var newTag = new UhfTag(tagNo, rssi, antNo)
            {
                AntennaId = Settings.Id
            };

            _periodicSimulatedTags.AddOrUpdate(tagNo, newTag, (k, v) => newTag);
        }

        public bool RemoveSimulatedTag(string tagNo)
        {
            // Returns false when no tag with that number is present.
            return _periodicSimulatedTags.TryRemove(tagNo, out _);
        }

        #endregion

        #region Connect/Disconnect/Start/Stop/Config
        
        private static string GetKeyValue(string source, string key)
        {
            var start = source.IndexOf("='", source.IndexOf(key) + key.Length) + 2;
            string ret = "";

            while (source[start] != '\'')
            {
                ret += source[start++];
            }

            return ret;
        }

        public override bool ClearFilters()
        {
            return true;
        }

        public override Task<UhfTag> ReadSingleCloseProximity(int operationTimeoutMs = 5000)
        {
            return Task.FromResult<UhfTag>(null);
        }

        public override bool SetFilter(UhfRfidMemoryBank memBank, int bitOffset, int bitLength, string data)
        {
            return true;
        }

        public override bool SetFilters(IEnumerable<UhfFilter> filters)
        {
            return false;
        }

        public override async Task<bool> TryWriteToTagEpc(UhfTag data, UhfTag selectTag)
        {
            return true;
        }

        /// <summary>
        /// True only after a successful connection with the base initialisation flag also set.
        /// </summary>
        public override bool IsInitialised()
        {
            return DeviceConnected && _isInitialised;
        }

        /// <summary>
        /// Reports each configured antenna as Connected or Disabled according to its IsEnabled
        /// flag.
        /// </summary>
        protected override void ApplySettings()
        {
            try
            {
                foreach (var antennaConfig in _settings.AntennaSettings)
                {
                    OnAntennaStateChange(new AntennaStateChangeEventArgs
                    {
                        AntennaId = antennaConfig.Id,
                        Status = antennaConfig.IsEnabled ? AntennaState.Connected : AntennaState.Disabled,
                        PortNo = antennaConfig.PortNo
                    });
                }
            }
            catch(Exception)
            {

            }
           
        }

        /// <summary>
        /// Disconnects before raising the lost-connection event, so DeviceConnected is already
        /// false when handlers run.
        /// </summary>
        public void SimError()
        {
            InternalDisconnect();
            OnDeviceConnectionLost();
        }

        /// <summary>
        /// Raises the lost-connection event only, so DeviceConnected and the HTTP server stay as
        /// they were.
        /// </summary>
        public void SimLostConnection()
        {
            OnDeviceConnectionLost();
        }

        public void CanConnect(bool allow)
        {
            _canConnect = allow;
        }

        /// <summary>
        /// Fails without delay when the base class disallows connection. Otherwise the result
        /// depends on _canConnect: true connects after starting the HTTP server or waiting one
        /// second, and false waits five seconds and then fails. Every exception is caught and
        /// logged, and the method returns DeviceConnected.
        /// </summary>
        protected override bool Connect()
        {
            if (!_connectionAllowed)
            {
                _logService.LogMessage($"Connection not allowed, cannot connect to Device '{Settings.DeviceName}'.");
                return false;
            }

            try
            {
                _logService.LogMessage($"Connecting to Device '{Settings.DeviceName}'.");

                if (_canConnect)
                {
                    if (_settings.RunWebServer)
                    {
                        _httpServer = new SimpleHttpServer(_settings.ServerPort, _logService, useLocalHost: _settings.UseLocalHost);
                        // Each handler deserialises a JSON POST body into the given type and
                        // returns a bool result.
                        _httpServer.RegisterRequestHandler("TagReads", new SimpleHttpServerPostJsonRequestHandler<List<SimulatedTagRead>, bool>(OnTagReadRequest));
                        _httpServer.RegisterRequestHandler("SetGpi", new SimpleHttpServerPostJsonRequestHandler<SimulatedGpioState, bool>(OnSetGpi));
                        _httpServer.RegisterRequestHandler("SetGpo", new SimpleHttpServerPostJsonRequestHandler<SimulatedGpioState, bool>(OnSetGpo));
                        _httpServer.Start();
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }

                    DeviceConnected = true;
                }
                else
                {
                    Task.Delay(5000).Wait();
                    // Thrown only to reach the catch below, which logs the failure and leaves
                    // DeviceConnected false.
                    throw new Exception("Sim reader connect to allowed");
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"Failed to connect to Device '{Settings.DeviceName}'.", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, ex);
                DeviceConnected = false;
            }

            _logService.LogMessage(DeviceConnected ? $"Device connected: '{Settings.DeviceName}'." : $"Device not connected: {Settings.DeviceName}.");
            
            return DeviceConnected;
        }

        /// <summary>
        /// Reads posted while the reader is not operating are dropped, but the reply is still true
        /// with status OK. Antenna names come from the antenna setting with the matching port, or
        /// "Ant n" when none matches.
        /// </summary>
        private SimpleHttpServerHandlerResponse<bool> OnTagReadRequest(SimpleHttpServerRequestData<List<SimulatedTagRead>> arg)
        {
            if (DeviceOperating)
            {
                var reads = arg.PostData;

                foreach (var tag in reads)
                {
                    var uhfTag = new UhfTag(tag.Epc, tag.Rssi, tag.AntennaNo, tag.Tid, tag.Pc, tag.Crc, tag.UserMemory)
                    {
                        AntennaId = Settings.Id,
                        AntennaName = _settings.AntennaSettings.FirstOrDefault(x =>
                            x.PortNo == tag.AntennaNo)?.Name ?? $"Ant {tag.AntennaNo}"
                    };

                    var te = new TagEventArgs(uhfTag);
                    RaiseTagFoundEvent(te);
                }
            }

            return new SimpleHttpServerHandlerResponse<bool>(true, HttpStatusCode.OK);
        }

        /// <summary>
        /// A missing body returns false with status OK; otherwise the result is that of SetGpi.
        /// </summary>
        private SimpleHttpServerHandlerResponse<bool> OnSetGpi(SimpleHttpServerRequestData<SimulatedGpioState> arg)
        {
            var sim = arg.PostData;

            if (sim != null)
            {
                return new SimpleHttpServerHandlerResponse<bool>(SetGpi(sim.PortNo, sim.Status), HttpStatusCode.OK);
            }

            return new SimpleHttpServerHandlerResponse<bool>(false, HttpStatusCode.OK);
        }

        /// <summary>
        /// A missing body returns false with status OK; otherwise the result is that of SetGpo.
        /// </summary>
        private SimpleHttpServerHandlerResponse<bool> OnSetGpo(SimpleHttpServerRequestData<SimulatedGpioState> arg)
        {
            var sim = arg.PostData;

            if (sim != null)
            {
                return new SimpleHttpServerHandlerResponse<bool>(SetGpo(sim.PortNo, sim.Status), HttpStatusCode.OK);
            }

            return new SimpleHttpServerHandlerResponse<bool>(false, HttpStatusCode.OK);
        }

        /// <summary>
        /// The base disconnect runs first. The server is stopped only if the reader was connected
        /// and RunWebServer is still set.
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

                _logService.LogMessage($"Device disconnected: '{Settings.DeviceName}'.");
            }
        }

        #endregion

        #region StartStop

        /// <summary>
        /// Antennas are reported as Active or Disabled. DeviceOperating is set before either timer
        /// is armed, because the timer callbacks check that flag to decide whether to rearm.
        /// Sequence replay starts one second after the start, and any exception disconnects the
        /// reader and raises the lost-connection event.
        /// </summary>
        protected override bool StartReadingInternal()
        {
            if (!DeviceConnected)
            {
                _logService.LogMessage($"Device '{Settings.DeviceName}' not connected, cannot start.");
                return false;
            }

            try
            {
                foreach (var antennaConfig in _settings.AntennaSettings)
                {
                    OnAntennaStateChange(new AntennaStateChangeEventArgs
                    {
                        AntennaId = antennaConfig.Id,
                        Status = antennaConfig.IsEnabled ? AntennaState.Active : AntennaState.Disabled,
                        PortNo = antennaConfig.PortNo
                    });
                }

                DeviceOperating = true;

                //trigger the sim tag reads
                if (_periodicSimulatedTags.Count > 0)
                {
                    _periodicSimTagEventTimer.Change(_simTagEventTimerInterval, Timeout.Infinite);
                }

                if (_simulatedTagSequence.Count > 0)
                {
                    _sequenceTimer.Change(1000, Timeout.Infinite);
                }

                return true;
            }
            catch (Exception)
            {
                InternalDisconnect();
                OnDeviceConnectionLost();
            }

            return false;
        }

        /// <summary>
        /// Records the requested state per port and always reports success.
        /// </summary>
        protected override bool SetOutputState(ActuatorEventArgs e)
        {
            if (!_simActuators.Keys.Contains(e.Port))
            {
                _simActuators.Add(e.Port, e.State);
            }
            else
            {
                _simActuators[e.Port] = e.State;
            }

            return true;
        }

        /// <summary>
        /// Returns false when no actuator is configured on the port.
        /// </summary>
        public bool SetGpo(int portNo, GpioStatus status)
        {
            var actuator = Actuators.FirstOrDefault(s => s.Port == portNo);

            if (actuator != null)
            {
                actuator.SetState(status);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts the logical status into an electrical level using the sensor's ActiveState,
        /// with true meaning high. Active on an active-high sensor gives true, and Active on an
        /// active-low sensor gives false. Inactive gives the opposite level in each case. The level
        /// is stored and sent as a raw sensor change. Returns false when no sensor is configured on
        /// the port.
        /// </summary>
        public bool SetGpi(int portNo, GpioStatus status)
        {
            var sensor = Sensors.FirstOrDefault(s => s.Port == portNo);

            if (sensor != null)
            {
                var newState = status == GpioStatus.Active ? sensor.ActiveState == GpioState.High : sensor.ActiveState != GpioState.High;

                if (!_simSensors.Keys.Contains(portNo))
                {
                    _simSensors.Add(portNo, newState);
                }
                else
                {
                    _simSensors[portNo] = newState;
                }

                OnRawSensorStateChange(new SensorEventArgs
                {
                    Name = sensor.Name,
                    Port = portNo,
                    TimeStamp = DateTime.UtcNow,
                    State = newState,
                    SensorId = sensor.Id,
                    Status = status
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports each sensor's current level, with Status Active when that level equals the
        /// sensor's ActiveState.
        /// </summary>
        protected override void GetAllSensorStates()
        {
            foreach (var sensor in Sensors)
            {
                if (sensor != null)
                {
                    var isHigh = sensor.CurrentState == GpioState.High;

                    OnSensorStateChange(new SensorEventArgs
                    {
                        Name = sensor.Name,
                        Port = sensor.Port,
                        TimeStamp = DateTime.UtcNow,
                        State = isHigh,
                        SensorId = sensor.Id,
                        Status = sensor.CurrentState == sensor.ActiveState ? GpioStatus.Active : GpioStatus.Inactive
                    });
                }
            }
        }

        /// <summary>
        /// Clearing DeviceOperating stops running callbacks from rearming, and Change with Infinite
        /// cancels any tick still pending.
        /// </summary>
        protected override bool StopReadingInternal()
        {
            DeviceOperating = false;
            _periodicSimTagEventTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _sequenceTimer.Change(Timeout.Infinite, Timeout.Infinite);

            return true;
        }

        /// <summary>
        /// Only logs the request; the simulated connection and reading state are not changed.
        /// </summary>
        public override void RebootDevice()
        {
            _logService.LogMessage($"Rebooting device: '{Settings.DeviceName}'");
        }
        #endregion
    }

    /// <summary>
    /// One replayed batch of tag reads, raised together, with NextTagInterval as the delay in
    /// milliseconds before the next batch.
    /// </summary>
    public class SimulatedTagGroup
    {
        public List<UhfTag> Tags { get; set; }
        public int NextTagInterval { get; set; }

        public SimulatedTagGroup()
        {
            Tags = new List<UhfTag>();
        }
    }

    /// <summary>
    /// Body of the SetGpi and SetGpo HTTP requests, naming a port and the logical status to apply.
    /// </summary>
    public class SimulatedGpioState
    {
        public int PortNo { get; set; }
        public GpioStatus Status { get; set; }
    }
}
