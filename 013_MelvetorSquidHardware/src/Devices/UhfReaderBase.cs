/*
 * Provides the shared lifecycle of a UHF RFID reader on top of the IO device core. It builds
 * antennas and per-port RSSI thresholds from settings, checks listeners, licence and battery
 * before starting, and calls the subclass StartReadingInternal and StopReadingInternal. Changes to
 * the connected and operating flags go through HandleIoControl, which reads sensors and
 * re-initialises or disables actuators according to OnlyAllowIoWhileOperating. Tag reads passed to
 * RaiseTagFoundEvent go through the RSSI and unique/expected-tag checks and are handed to each
 * TagObserved handler on its own task. Messages and a battery event start, stop or toggle reading
 * from background tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Model;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Devices.Components;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Messages;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Lite.Collections;
using Melvetor.Squid.Messaging.Registration;

namespace Melvetor.Squid.Hardware.Devices
{
    public abstract class UhfReaderBase<TSettings> : IoDeviceBaseCore<TSettings>, IUhfReader where TSettings : class, IUhfReaderSettings
    {
        protected readonly ISoundService _soundService;
        protected readonly INotifyService _notifyService;
        protected readonly ILicenseService _licenseService;
        protected readonly IBatteryMonitorService _batteryMonitorService;

        /// <summary>
        /// Set by StartSession; when true, a tag seen for the first time in the session plays the
        /// read sound.
        /// </summary>
        private bool _isNoisy;
        /// <summary>
        /// True only while Start is between its checks and the result of StartReadingInternal, so
        /// IsOperating already reports true during that window.
        /// </summary>
        private bool _isStartingReading;

        /// <summary>
        /// When true, IO follows reading (Start/Stop); when false, IO follows the connection
        /// (Connect/Disconnect).
        /// </summary>
        protected bool OnlyAllowIoWhileOperating { get; set; } = true;

        internal enum IoControlState
        {
            Connect,
            Start,
            Stop,
            Disconnect
        }

        /// <summary>
        /// Each state acts only in the mode it belongs to: Connect and Disconnect when IO follows
        /// the connection, Start and Stop when IO follows reading. Reading sensors and
        /// re-initialising actuators runs on a background task, so the caller does not wait for the
        /// hardware round trip.
        /// </summary>
        private void HandleIoControl(IoControlState state)
        {
            switch (state)
            {
                case IoControlState.Connect:
                    if (OnlyAllowIoWhileOperating == false && DeviceConnected)
                    {
                        Task.Run(() =>
                        {
                            GetAllSensorStates();
                            ReInitActuatorStates();
                        });
                    }
                    break;
                case IoControlState.Start:
                    if (OnlyAllowIoWhileOperating && DeviceOperating)
                    {
                        Task.Run(() =>
                        {
                            GetAllSensorStates();
                            ReInitActuatorStates();
                        });
                    }
                    break;
                case IoControlState.Stop:
                    //Ensure IO is off
                    if (OnlyAllowIoWhileOperating && DeviceOperating)
                    {
                       // Runs while DeviceOperating is still true only when called from Stop(),
                       // which invokes this before StopReadingInternal.
                       DisableAllActuators();
                    }
                    break;
                case IoControlState.Disconnect:
                    //Ensure IO is off - graceful shutdown
                    if (OnlyAllowIoWhileOperating == false && DeviceConnected)
                    {
                        DisableAllActuators();
                    }
                    break;
            }
        }

        public override bool DeviceConnected
        {
            get
            {
                return base.DeviceConnected;
            }
            protected set
            {
                // Acts only on a real change, so setting the same value twice does not repeat the
                // IO handling.
                if (base.DeviceConnected != value)
                {
                    base.DeviceConnected = value;
                    HandleIoControl(base.DeviceConnected
                        ? IoControlState.Connect
                        : IoControlState.Disconnect);
                }
            }
        }

        public override bool DeviceOperating
        {
            get
            {
                return base.DeviceOperating;
            }
            protected set
            {
                // The new value is stored before HandleIoControl runs, so the Start branch sees
                // DeviceOperating already true.
                if (base.DeviceOperating != value)
                {
                    base.DeviceOperating = value;
                    HandleIoControl(base.DeviceOperating
                        ? IoControlState.Start
                        : IoControlState.Stop);
                }
            }
        }

        public IList<IAntenna> Antennas { get; set; }

        /// <summary>
        /// When false, Start refuses to run without TagObserved listeners and reading stops once
        /// they are gone.
        /// </summary>
        public bool OperateWithoutListeners { get; set; } = true;

        protected UhfReaderBase(TSettings settings, ISoundService soundService,
            INotifyService notifyService, ILicenseService licenseService, IBatteryMonitorService batteryMonitorService, ILogService logService) : base(settings, logService)
        {
            Antennas = new List<IAntenna>();
            _soundService = soundService;
            _notifyService = notifyService;
            _licenseService = licenseService;
            _batteryMonitorService = batteryMonitorService;
            // Start, stop and toggle messages each hand their work to a background task and return
            // at once.
            this.Register<StartUhfReadingMessage>(OnStartReading);
            this.Register<StopUhfReadingMessage>(OnStopReading);
            this.Register<UhfToggleReadingButtonPressedMessage>(OnToggleReading);

            // Removing before adding keeps a single subscription to the battery monitor.
            _batteryMonitorService.StopDeviceOperatingEvent -= _batteryMonitorService_StopDeviceOperatingEvent;
            _batteryMonitorService.StopDeviceOperatingEvent += _batteryMonitorService_StopDeviceOperatingEvent;
        }

        /// <summary>
        /// Syncs Antennas with the settings by port number and returns false only when there are no
        /// settings. For example, settings ports {1,2} against antennas on ports {2,3} adds port 1,
        /// keeps port 2 (taking the configured Id), and removes and disposes port 3.
        /// </summary>
        protected bool BuildAntennas()
        {
            if (_settings != null)
            {
                foreach (var ant in _settings.AntennaSettings)
                {
                    if (!Antennas.Any(x => x.PortNo == ant.PortNo))
                    {
                        // Uses the configured Id, or a fresh Guid when none is set.
                        var antId = ant?.Id ?? Guid.NewGuid();
                        Antennas.Add(new UhfAntenna(this, antId, ant.PortNo));
                        OnTagEventHandlersChanged();
                    }
                    else
                    {
                        // With duplicate ports in the settings, a later entry can overwrite the Id
                        // given by an earlier one.
                        var existing = Antennas.FirstOrDefault(x => x.PortNo == ant.PortNo && x.Id != ant.Id);
                        if (existing != null)
                        {
                            ((UhfAntenna)existing).Id = ant.Id;
                        }
                    }
                }
                var removeList = Antennas
                    .Where(x => !_settings.AntennaSettings.Select(y => y.PortNo).Contains(x.PortNo))
                    .ToList();

                foreach (var absent in removeList)
                {
                    Antennas.Remove(absent);
                    ((UhfAntenna)absent).Dispose();
                }

                // Rebuilds the port-to-threshold map used by RssiFilterPassed; for duplicate ports
                // the first setting's RxPowerDbm is kept.
                _antennaRssiLevels.Clear();
                _settings.AntennaSettings.ForEach(x =>
                {
                    if (!_antennaRssiLevels.ContainsKey(x.PortNo))
                    {
                        _antennaRssiLevels.Add(x.PortNo, x.RxPowerDbm);
                    }
                });

                // Antenna changes alter the count compared in OnTagEventHandlersChanged, so
                // listener state is recomputed here.
                OnTagEventHandlersChanged();
                return true;
            }
            return false;
        }

        private void ToggleReading()
        {
            if (IsOperating())
            {
                Stop();
            }
            else
            {
                Start();
            }
        }

        private void OnToggleReading(object obj)
        {
            Task.Factory.StartNew(() =>
            {
                ToggleReading();
            });
        }

        private void OnStopReading(object obj)
        {
            Task.Factory.StartNew(() =>
            {
                if (IsOperating())
                {
                    Stop();
                }
            });
        }

        private void OnStartReading(object obj)
        {
            Task.Factory.StartNew(() =>
            {
                if (!IsOperating())
                {
                    Start();
                }
            });
        }

        /// <summary>
        /// While reading defines IO, only an operating reader may drive IO; otherwise the device
        /// must be connected and not in the middle of disconnecting.
        /// </summary>
        protected override bool CanControlIo()
        {
            if (OnlyAllowIoWhileOperating)
            {
                return DeviceOperating;
            }
            return DeviceConnected && !_isDisconnecting;
        }

        protected override bool BuildComponents()
        {
            // The && means base components are built only when antennas could be built, that is,
            // when settings exist.
            return BuildAntennas() &&
                   base.BuildComponents();
        }

        private void _batteryMonitorService_StopDeviceOperatingEvent(object sender, System.EventArgs e)
        {
            //Stop the device if operating
            Stop();
        }

        /// <summary>
        /// Distinct tags collected during the current session by OnUhfTag.
        /// </summary>
        private readonly ConcurrentSet<UhfTag> _tags = new ConcurrentSet<UhfTag>();

        private void OnUhfTag(object sender, TagEventArgs tagEventArgs)
        {
            // AddUnique succeeds only for a tag not yet in the set, so the sound plays once per
            // distinct tag and never for seeded tags.
            if (_tags.AddUnique(tagEventArgs.Tag) && _isNoisy)
            {
                _soundService.TagReadSound();
            }
        }
        /// <summary>
        /// Clears and reseeds the set while OnUhfTag is detached, then reattaches it, so a read
        /// arriving during the reset cannot be added before the clear.
        /// </summary>
        public void StartSession(IEnumerable<IRfidTag> seed = null, bool isNoisy = true)
        {
            _isNoisy = isNoisy;
            // Because TagObserved's accessors recompute listener state, detaching here can stop
            // reading when OperateWithoutListeners is false and this was the only handler.
            TagObserved -= OnUhfTag;
            _tags.Clear();
            if (seed != null)
            {
                foreach (var rfidTag in seed)
                {
                    _tags.AddUnique(new UhfTag(rfidTag.TagNumber));
                }
            }
            TagObserved += OnUhfTag;
        }

        public void EndSession()
        {
            // Leaves the collected tags in place, so SessionTags still returns them after the
            // session ends.
            TagObserved -= OnUhfTag;
        }

        public IList<UhfTag> SessionTags()
        {
            // Returns a copy; later reads do not change the returned list.
            return _tags.ToList();
        }

        public override bool IsOperating()
        {
            // Counting a start in progress keeps the start and toggle messages from launching a
            // second Start.
            return DeviceOperating || _isStartingReading;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Detaching the battery handler means a later low-battery event no longer calls Stop
            // on this instance.
            _batteryMonitorService.StopDeviceOperatingEvent -= _batteryMonitorService_StopDeviceOperatingEvent;
        }

        protected override void InternalDisconnect()
        {
            base.InternalDisconnect();

            HandleIoControl(IoControlState.Disconnect);
        }

        public bool HasListener => _hasTagEventHandlers;

        private bool _hasTagEventHandlers { get; set; }

        protected void OnTagEventHandlersChanged()
        {
            // Listeners count as present when TagObserved holds more handlers than there are
            // antennas, or when any antenna reports a listener; for example, 2 antennas with 3
            // handlers gives true, and 2 with 2 and no antenna listener gives false.
            if ((_tagEvent?.GetInvocationList()?.Count() ?? 0) > Antennas.Count ||
                Antennas.Any(a => a.HasListener))
            {
                _hasTagEventHandlers = true;
            }
            else
            {
                _hasTagEventHandlers = false;
            }
            // With listeners required and none left, reading stops and the unique and expected-tag
            // modes and reader filters are reset, so the next start begins unfiltered.
            if (OperateWithoutListeners == false && _hasTagEventHandlers == false)
            {
                // no listeners so don't read tags
                Stop();
                _uniqueEventsOnly = false;
                _expectedTagsOnly = false;
                ClearFilters();
            }
        }

        /// <summary>
        /// Backing delegate for TagObserved; RaiseTagFoundEvent reads its invocation list directly.
        /// </summary>
        protected event EventHandler<TagEventArgs> _tagEvent;

        public event EventHandler<TagEventArgs> TagObserved
        {
            add
            {
                // Delegate equality compares target and method, so subscribing the same handler
                // twice leaves a single entry.
                if (_tagEvent?.GetInvocationList()?.Any(x => x.Equals(value)) != true)
                {
                    _tagEvent += value;
                }
                OnTagEventHandlersChanged();
            }
            remove
            {
                _tagEvent -= value;
                OnTagEventHandlersChanged();
            }
        }

        #region UniqueEventsOnly

        protected bool _uniqueEventsOnly;
        protected ConcurrentSet<string> _currentTags;

        /// <summary>
        /// Enables first-sighting delivery: a tag number is passed on only the first time it is
        /// seen, and seeded numbers count as already seen. A later call clears the set before
        /// adding the new seed.
        /// </summary>
        public void UniqueEventsOnly(IEnumerable<string> seed = null)
        {
            _uniqueEventsOnly = true;

            if (_currentTags == null)
            {
                _currentTags = new ConcurrentSet<string>(seed);
            }
            else
            {
                _currentTags.Clear();
                if (seed != null)
                {
                    _currentTags.AddRangeUnique(seed);
                }
            }
        }

        #endregion

        #region ExpectedTagsOnly

        protected bool _expectedTagsOnly;
        protected ConcurrentSet<string> _expectedTags;

        /// <summary>
        /// Each call replaces the expected set and leaves the mode on until
        /// OnTagEventHandlersChanged resets it.
        /// </summary>
        public void ExpectedTagsOnly(IEnumerable<string> tagList)
        {
            _expectedTagsOnly = true;
            _expectedTags = new ConcurrentSet<string>(tagList);
        }
        #endregion

        /// <summary>
        /// Default for readers that do not support memory reads: completes at once with an empty
        /// string.
        /// </summary>
        public virtual Task<string> ReadTagMemoryAsync(
            UhfRfidMemoryBank memBank, ushort wordPointer, ushort wordCount,
            string targetEpc, string accessPassword = null, int operationTimeoutMs = 5000)
        {
            return Task.FromResult("");
        }

        public abstract Task<bool> TryWriteToTagEpc(UhfTag data, UhfTag selectTag);

        public virtual Task<UhfTagOpResult> ProgramTagMemoryAsync(UhfRfidMemoryBank memBank,
            ushort wordPointer, string hexString, string targetEpc, string accessPassword = null,
            int operationTimeoutMs = 5000)
        {
            // Default result for readers without tag programming support; ConfigureTagLockAsync
            // below does the same for locking.
            return Task.FromResult(UhfTagOpResult.NonspecificReaderError);
        }

        public virtual Task<UhfTagOpResult> ConfigureTagLockAsync(List<TagLockConfig> lockConfigs,
            string accessPassword, string newAccessPassword = null, string targetEpc = null,
            string killPassword = null, int operationTimeoutMs = 5000)
        {
            return Task.FromResult(UhfTagOpResult.NonspecificReaderError);
        }

        public abstract Task<UhfTag> ReadSingleCloseProximity(int operationTimeoutMs = 5000);

        public abstract double MaxPowerDbm { get; protected set; }

        public abstract double MinPowerDbm { get; protected set; }

        public abstract int AvailableAntennas { get; protected set; }

        public abstract bool ClearFilters();

        public abstract bool SetFilter(UhfRfidMemoryBank memBank, int bitOffset, int bitLength,
            string data);

        public abstract bool SetFilters(IEnumerable<UhfFilter> filters);

        public abstract bool IsInitialised();

        /// <summary>
        /// Per-port receive thresholds, filled by BuildAntennas and read when individual antenna
        /// power settings are on.
        /// </summary>
        private Dictionary<int, double> _antennaRssiLevels = new Dictionary<int, double>();

        public override bool Start()
        {
            // Refreshes listener state first, since antennas or handlers may have changed since
            // the last check.
            OnTagEventHandlersChanged();

            if (OperateWithoutListeners == false && _hasTagEventHandlers == false)
            {
                _logService.LogMessage("Not starting reader, there are no listeners");
                return false;
            }

            if (_licenseService.IsDeviceLicensed() == false)
            {
                _notifyService.Toast("Reader not licensed - unable to read RFID tags", false);
                UpdateDeviceState(DeviceState.Unlicensed);
                return false;
            }

            if (_batteryMonitorService.CanUseRfidReader == false)
            {
                _notifyService.Toast("Battery too low, charge device to use RFID reader", false);
                UpdateDeviceState(DeviceState.BatteryLow);
                return false;
            }

            // Returns true without restarting when already reading, after the listener, licence
            // and battery checks have passed.
            if (DeviceOperating)
                return true;

            _isStartingReading = true;
            UpdateDeviceState(DeviceState.Initialising);

            // On success the state becomes Operating before DeviceOperating is set, and setting
            // DeviceOperating triggers the IO Start handling; on either outcome the starting flag
            // is cleared.
            if (StartReadingInternal())
            {
                UpdateDeviceState(DeviceState.Operating);
                DeviceOperating = true;
                _soundService.StartReadingSound();
                _isStartingReading = false;
                return true;
            }
            else
            {
                _soundService.ReaderErrorSound();
                UpdateDeviceState(DeviceState.Stopped);
                _notifyService.Toast("Error starting UHF Reader", false);
                _isStartingReading = false;
                return false;
            }

        }

        protected abstract bool StartReadingInternal();

        /// <summary>
        /// Does nothing unless operating. If StopReadingInternal fails, the state is still reported
        /// as Stopped but DeviceOperating keeps its value, so IsOperating still reports true and a
        /// later Stop runs again.
        /// </summary>
        public override void Stop()
        {
            if (DeviceOperating)
            {
                _isStartingReading = false;
                UpdateDeviceState(DeviceState.Stopping);

                //force disable outputs here so we don't have to check in the specific implementation
                HandleIoControl(IoControlState.Stop);
                if (StopReadingInternal())
                {
                    DeviceOperating = false;
                    UpdateDeviceState(DeviceState.Stopped);
                    _soundService.StopReadingSound();
                }
                else
                {
                    _soundService.ReaderErrorSound();
                    UpdateDeviceState(DeviceState.Stopped);
                    _notifyService.Toast("Error stopping UHF Reader", false);
                }
            }
        }

        protected abstract bool StopReadingInternal();

        /// <summary>
        /// A per-port threshold, when enabled and present, replaces the global one and ignores
        /// UseRxFilter. Otherwise the global threshold applies only when UseRxFilter is set, and
        /// without it every tag passes. For example, with port 1 at -60, a -65 read on port 1
        /// fails; on an unlisted port with a global -70 filter, it passes.
        /// </summary>
        protected bool RssiFilterPassed(UhfTag tag)
        {
            if (_settings == null)
            {
                _logService.LogMessage("Cannot process tag read, _settings == null", ErrorLevel.Error);
                return false;
            }

            bool rssiFilterPassed = false;
            double powerDbm = _settings.RxFilterPowerDbm;
            if (_settings.UseIndividualAntennaPowerSettings && _antennaRssiLevels.TryGetValue(tag.AntennaNo, out powerDbm))
            {
                //use settings for individual port, ignores global
                rssiFilterPassed = tag.Rssi >= powerDbm;
            }
            else
            {
                //use treshold settings for all ports
                rssiFilterPassed = _settings.UseRxFilter ? tag.Rssi >= _settings.RxFilterPowerDbm : true;
            }

            if (!rssiFilterPassed && _verboseLoggingEnabled)
            {
                _logService.LogMessage($"Device='{_settings.DeviceName}': Tag '{tag.TagNumber}' being filtered, didn't pass RSSI threshold: {tag.Rssi} < {powerDbm}", ErrorLevel.Info);
            }

            return rssiFilterPassed;
        }

        /// <summary>
        /// Drops reads that arrive while not operating or that fail the RSSI check before any mode
        /// logic runs.
        /// </summary>
        protected void RaiseTagFoundEvent(TagEventArgs args)
        {
            if (!DeviceOperating)
            {
                return;
            }

            if (!RssiFilterPassed(args.Tag))
            {
                return;
            }

            // The modes combine with OR: with both on, a tag is delivered if it is new or
            // expected. AddUnique runs only in unique mode, and a tag recorded there is not
            // delivered again.
            bool notified =
                (_uniqueEventsOnly && _currentTags.AddUnique(args.Tag.TagNumber)) ||
                (_expectedTagsOnly && _expectedTags.Contains(args.Tag.TagNumber)) ||
                (!_uniqueEventsOnly && !_expectedTagsOnly);

            if (notified)
            {
                //Make sure we can get the handler list before trying to invoke it inside the thread, the global is _tagevent
                var handlerList = _tagEvent?.GetInvocationList();

                //Begin without waiting
                if (handlerList != null)
                {
                    foreach (EventHandler<TagEventArgs> handler in handlerList)
                    {
                        //Run each event handler seperately, currently there isn't protection against multiple tags at the exact same time
                        //in both cases, same tag from different antennas and differnt tags from different antennas, this could be added but we might need the repeated data.
                        Task.Run(() => handler?.Invoke(this, args));
                    }
                }
            }
        }

        public event EventHandler<AntennaStateChangeEventArgs> AntennaStateChange;

        protected virtual void OnAntennaStateChange(AntennaStateChangeEventArgs e)
        {
            // Virtual so derived readers can change how antenna state changes are raised.
            AntennaStateChange?.Invoke(this, e);
        }

        protected void SendAntennaEvents(AntennaState status, int portNo = -1)
        {
            // A negative portNo, the default, reports every configured antenna; otherwise only the
            // first antenna on that port is reported, and none if the port is not configured.
            // Disabled antennas are always reported as Disabled.
            if (portNo < 0)
            {
                foreach (var antenna in _settings.AntennaSettings)
                {
                    OnAntennaStateChange(new AntennaStateChangeEventArgs()
                    {
                        AntennaId = antenna.Id,
                        PortNo = antenna.PortNo,
                        Status = antenna.IsEnabled ? status : AntennaState.Disabled,
                    });
                }
            }
            else
            {
                //find the specific antenna
                var antenna = _settings.AntennaSettings.FirstOrDefault(x => x.PortNo == portNo);
                if (antenna != null)
                {
                    OnAntennaStateChange(new AntennaStateChangeEventArgs()
                    {
                        AntennaId = antenna.Id,
                        PortNo = antenna.PortNo,
                        Status = antenna.IsEnabled ? status : AntennaState.Disabled,
                    });
                }
            }
        }
    }
}
