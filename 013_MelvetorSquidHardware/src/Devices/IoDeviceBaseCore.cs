/*
 * Keeps a device's output actuators and input sensors in line with its settings, debounces raw
 * input changes per port, and raises sensor and actuator change events. A derived class reports
 * each raw input reading through OnRawSensorStateChange. That reading goes to the port's
 * DebounceHandler, whose one-shot timer waits out the configured period and then calls
 * OnDebouncePassed. OnDebouncePassed builds the event, and OnSensorStateChange records the state
 * in _inputStates before raising SensorStateChange. Output requests pass through CanControlIo and
 * the derived SetOutputState, and ActuatorStateChange fires only when that call reports a change.
 * BuildComponents reconciles the ports before the base components are built, and
 * InternalDisconnect drops every debouncer.
 */
using Autofac;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.Model;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Devices.Components;
using Melvetor.Squid.Hardware.EventArgs;

namespace Melvetor.Squid.Hardware.Devices
{
    /// <summary>
    /// Derived classes supply the hardware access: CanControlIo gates output requests,
    /// SetOutputState drives an output, and GetAllSensorStates reads the inputs.
    /// </summary>
    public abstract class IoDeviceBaseCore<TSettings> : DeviceBase<TSettings>, IIoDevice where TSettings : class, IIoDeviceSettings
    {
        public IoDeviceBaseCore(
            TSettings settings,
            ILogService logService, int backOffDelay = 5000) : base(settings, logService, backOffDelay)
        {
            Sensors = new List<ISensor>();
            Actuators = new List<IActuator>();
            // Both maps are keyed by port number; _inputStates holds the last debounced state
            // reported for each port, not the last raw reading.
            _debouncers = new ConcurrentDictionary<int, DebounceHandler>();
            _inputStates = new ConcurrentDictionary<int, bool>();
        }

        public IList<ISensor> Sensors { get; set; }
        public IList<IActuator> Actuators { get; set; }

        public event EventHandler<SensorEventArgs> SensorStateChange;
        public event EventHandler<ActuatorEventArgs> ActuatorStateChange;

        /// <summary>
        /// One per sensor port. Each raw change restarts a single one-shot timer, and when the
        /// timer fires, only the latest pending state is reported, and only if it differs from the
        /// last state. Example: last state false, raw goes true (active period 50 ms), then back to
        /// false 20 ms later; the timer restarts with the inactive period, and when it fires, false
        /// equals the last state, so nothing is reported.
        /// </summary>
        protected class DebounceHandler
        {
            readonly bool _activeState;
            readonly int _activeDebouncePeriodMs;
            readonly int _inactiveDebouncePeriodMs;
            readonly int _pinNo;
            readonly Action<int, bool> _onDebounced;

            public DebounceHandler(ISensorConfig sensorConfig, Action<int, bool> onDebounced)
            {
                _activeDebouncePeriodMs = sensorConfig.InputActiveDebounceMs;
                _inactiveDebouncePeriodMs = sensorConfig.InputInactiveDebounceMs;
                _pinNo = sensorConfig.PortNo;
                _activeState = sensorConfig.ActiveState;
                _onDebounced = onDebounced;
                // Constructed without a due time, so the timer stays idle until KickTimer calls
                // Change.
                _debounceTimer = new System.Threading.Timer(OnDebounceTimeout);
            }

            private void OnDebounceTimeout(object state)
            {
                InvokeDebounceHandler();
            }

            System.Threading.Timer _debounceTimer;

            bool? _lastState;
            bool _debouncingState;
            /// <summary>
            /// Called for every raw transition. The lastState passed in comes from _inputStates, so
            /// the check in InvokeDebounceHandler compares against the last reported state, not the
            /// previous raw edge.
            /// </summary>
            public void KickTimer(bool? lastState, bool transitionState)
            {
                _lastState = lastState;
                _debouncingState = transitionState;

                //if there was a transition to the active state
                if (_debouncingState == _activeState)
                {
                    if (_activeDebouncePeriodMs > 0)  //if there are active transition debounce, set it to the specified duration
                        _debounceTimer?.Change(_activeDebouncePeriodMs, -1);
                    else InvokeDebounceHandler();   //if there are no debounces, treat it as valid
                }
                else  //debouncing for transition to inactive state
                {
                    if (_inactiveDebouncePeriodMs > 0)
                        _debounceTimer?.Change(_inactiveDebouncePeriodMs, -1);
                    else InvokeDebounceHandler();
                }
            }

            /// <summary>
            /// Runs on a thread-pool timer thread when a period elapses, or on the caller's thread
            /// when the period is zero, so _onDebounced can be called from either.
            /// </summary>
            private void InvokeDebounceHandler()
            {
                //handle only changes, so it doesnt fire for what was there before
                if (!_lastState.HasValue || _lastState.Value != _debouncingState)
                {
                    _lastState = _debouncingState;
                    _onDebounced?.Invoke(_pinNo, _debouncingState);
                }
            }

            /// <summary>
            /// The timer is stopped before it is disposed, and the field is cleared. After that,
            /// kicks that need a timer do nothing, but zero-period kicks still report at once.
            /// </summary>
            public void Dispose()
            {
                _debounceTimer?.Change(-1, -1);
                _debounceTimer?.Dispose();
                _debounceTimer = null;
            }
        }
        /// <summary>
        /// After this, the next raw input on a port creates a fresh debouncer in
        /// OnRawSensorStateChange.
        /// </summary>
        protected override void InternalDisconnect()
        {
            base.InternalDisconnect();
            DisposeDebouncers();
        }
        /// <summary>
        /// Short-circuits: when BuildIoPorts returns false because the settings are null, the base
        /// components are not built.
        /// </summary>
        protected override bool BuildComponents()
        {
            return BuildIoPorts() && base.BuildComponents();
        }

        /// <summary>
        /// Reconciles Actuators and Sensors with the settings, matching by port number. A new port
        /// gets a component, and an existing one is replaced when its active state or Id differs. A
        /// port missing from the settings is removed and disposed. Returns false only when there
        /// are no settings.
        /// </summary>
        protected bool BuildIoPorts()
        {
            if (_settings != null)
            {
                //add all actuators from the device settings, if not existing
                foreach (ActuatorConfig actSetting in _settings.ActuatorSettings)
                {
                    var act = Actuators.FirstOrDefault(x => x.Port == actSetting.PortNo);

                    if (act == null)
                    {
                        // A null Id in the settings gets a fresh Guid. An empty name falls back to
                        // "GPO" plus the port number.
                        var actId = actSetting?.Id == null ? Guid.NewGuid() : (Guid)actSetting.Id;

                        Actuators.Add(new GpoActuator(
                            this,
                            actId,
                            actSetting.PortNo,
                            actSetting.ActiveState,
                            !String.IsNullOrEmpty(actSetting.Name) ? actSetting.Name : $"GPO {actSetting.PortNo}"));
                    }
                    else if (act.ActiveState != (actSetting.ActiveState == true ? GpioState.High : GpioState.Low)
                                || act.Id != actSetting.Id)
                    {
                        //replace if different active state or ID
                        ((GpoActuator)act).Dispose();
                        // Removed before the replacement is added, so Actuators never holds two
                        // entries for the same port.
                        Actuators.Remove(act);
                        act = null;

                        var actId = actSetting?.Id == null ? Guid.NewGuid() : (Guid)actSetting.Id;

                        Actuators.Add(new GpoActuator(
                            this,
                            actId,
                            actSetting.PortNo,
                            actSetting.ActiveState,
                            !String.IsNullOrEmpty(actSetting.Name) ? actSetting.Name : $"GPO {actSetting.PortNo}"));
                    }
                }

                //remove any actuators no longer in the settings
                IEnumerable<IActuator> unsettingActuators =
                    Actuators.Where(x => !_settings.ActuatorSettings.Select(y => y.PortNo).Contains(x.Port));

                // ToList takes a snapshot first, because removing from Actuators while the lazy
                // Where query still reads it would break the enumeration.
                foreach (IActuator act in unsettingActuators.ToList())
                {
                    Actuators.Remove(act);
                    ((GpoActuator)act).Dispose();
                }

                //add all sensors from the config
                foreach (SensorConfig senSetting in _settings.SensorSettings)
                {
                    var sen = Sensors.FirstOrDefault(x => x.Port == senSetting.PortNo);

                    if (sen == null)
                    {
                        var senId = senSetting?.Id == null ? Guid.NewGuid() : (Guid)senSetting.Id;

                        Sensors.Add(new GpiSensor(
                            this,
                            senId,
                            senSetting.PortNo,
                            senSetting.ActiveState,
                            !String.IsNullOrEmpty(senSetting.Name) ? senSetting.Name : $"GPI {senSetting.PortNo}"));

                        // AddOrUpdate keeps any handler already stored for the port, so a
                        // debouncer created earlier with other periods stays in use.
                        var handler = new DebounceHandler(senSetting, OnDebouncePassed);
                        handler = _debouncers.AddOrUpdate(senSetting.PortNo,
                                    handler,
                                    (k, v) => v);
                    }
                    else if (sen.ActiveState != (senSetting.ActiveState == true ? GpioState.High : GpioState.Low)
                                || sen.Id != senSetting.Id)
                    {
                        ((GpiSensor)sen).Dispose();
                        // The port's debouncer is not rebuilt here, so its debounce periods and
                        // active state stay as they were when it was created.
                        Sensors.Remove(sen);

                        sen = null;

                        var senId = senSetting?.Id == null ? Guid.NewGuid() : (Guid)senSetting.Id;

                        Sensors.Add(new GpiSensor(
                            this,
                            senId,
                            senSetting.PortNo,
                            senSetting.ActiveState,
                            !String.IsNullOrEmpty(senSetting.Name) ? senSetting.Name : $"GPI {senSetting.PortNo}"));
                    }
                }

                //remove any sensors no longer in the settings
                IEnumerable<ISensor> unsettingSensors =
                    Sensors.Where(x => !_settings.SensorSettings.Select(y => y.PortNo).Contains(x.Port));

                // Snapshot as for actuators. Debouncers for removed ports stay in _debouncers, but
                // OnDebouncePassed finds no sensor for them and raises nothing.
                foreach (ISensor sen in unsettingSensors.ToList())
                {
                    Sensors.Remove(sen);
                    ((GpiSensor)sen).Dispose();
                }

                return true;
            }

            return false;
        }
        private ConcurrentDictionary<int, DebounceHandler> _debouncers;
        private ConcurrentDictionary<int, bool> _inputStates;

        /// <summary>
        /// Entry point for raw input from the derived class. The debouncer is created on first use
        /// from the port's sensor settings. A port with no settings gets zero debounce on both
        /// edges, so every change passes at once.
        /// </summary>
        protected void OnRawSensorStateChange(SensorEventArgs e)
        {
            bool? lastSensorState = null;

            bool s;
            if (_inputStates.TryGetValue(e.Port, out s)) {
                lastSensorState = s;
            }

            if (!_debouncers.ContainsKey(e.Port))
            {
                var iCfg = _settings.SensorSettings.FirstOrDefault(x => x.PortNo == e.Port);
                if (iCfg == null)
                {
                    iCfg = new SensorConfig();
                    iCfg.PortNo = e.Port;
                    iCfg.ActiveState = true;
                    iCfg.InputActiveDebounceMs = 0;
                    iCfg.InputInactiveDebounceMs = 0;
                }

                var debouncer = new DebounceHandler(iCfg, OnDebouncePassed);
                // If another thread added a handler for the port in the meantime, that stored
                // handler is the one returned and kicked.
                debouncer = _debouncers.AddOrUpdate(e.Port, debouncer, (k, v) => v);
                debouncer.KickTimer(lastSensorState, e.State);

            }
            else _debouncers[e.Port].KickTimer(lastSensorState, e.State);
        }

        abstract protected void GetAllSensorStates();

        protected virtual void OnSensorStateChange(SensorEventArgs e)
        {
            // Stored before the event is raised, so a raw change arriving during the handler
            // already compares against this state.
            _inputStates[e.Port] = e.State;

            if (SensorStateChange != null)
            {
                _logService.LogIfError(
                        () => { SensorStateChange?.Invoke(this, e); },
                        $"Device '{Settings.DeviceName}': error in OnSensorStateChange handler.",
                        ErrorLevel.Error);
            }
        }

        protected virtual void OnActuatorStateChange(ActuatorEventArgs e)
        {
            if (ActuatorStateChange != null)
            {
                _logService.LogIfError(
                    () => { ActuatorStateChange?.Invoke(this, e); },
                    $"Device '{Settings.DeviceName}': error in OnActuatorStateChange handler.",
                    ErrorLevel.Error);
            }
        }

        /// <summary>
        /// Turns a debounced pin level into a sensor event. Status is Active when the level matches
        /// the sensor's active level: true with High, or false with Low. Any other combination
        /// gives Inactive. Exceptions are logged at Debug level and not rethrown, which keeps them
        /// out of the timer thread.
        /// </summary>
        void OnDebouncePassed(int pinNo, bool state)
        {
            try
            {
                var sen = Sensors.FirstOrDefault(x => x.Port == pinNo);
                if (sen != null)
                {
                    var e = new SensorEventArgs()
                    {
                        Name = sen.Name,
                        Port = sen.Port,
                        TimeStamp = DateTime.UtcNow,
                        State = state,
                        SensorId = sen.Id,
                        Status = (state == true && sen.ActiveState == GpioState.High) ||
                                 (state == false && sen.ActiveState == GpioState.Low)
                                    ? GpioStatus.Active
                                    : GpioStatus.Inactive
                    };

                    OnSensorStateChange(e);
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"'{Settings.DeviceName}': error in OnDebouncePassed, Pin No => {pinNo} : {(state ? GpioState.High : GpioState.Low)}", ErrorLevel.Debug, ex);
            }
        }

        /// <summary>
        /// Reapplies each actuator's CurrentStatus through its own SetState.
        /// </summary>
        protected void ReInitActuatorStates()
        {
            if (Actuators != null)
            {
                foreach (var a in Actuators)
                {
                    a.SetState(a.CurrentStatus);
                }
            }
        }

        /// <summary>
        /// Runs only while connected. The whole loop sits inside one try, so the first failure
        /// skips the remaining actuators.
        /// </summary>
        protected void DisableAllActuators()
        {
            try
            {
                if (DeviceConnected && Actuators != null)
                {
                    foreach (var a in Actuators)
                    {
                        // State is the inactive level: an actuator active on High is driven false,
                        // and one active on Low is driven true.
                        var e = new ActuatorEventArgs()
                        {
                            ActuatorId = a.Id,
                            Port = a.Port,
                            State = (a.ActiveState != GpioState.High) ? true : false,
                            Status = GpioStatus.Inactive,
                            Name = a.Name
                        };

                        bool changed = SetOutputState(e);

                        if (changed)    //if the state changed, inform
                        {
                            OnActuatorStateChange(e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage("Error disabling all actuators ('" + Settings.DeviceName + "')", ErrorLevel.Debug, ex);
            }
        }

        /// <summary>
        /// Iterates a key snapshot and uses TryRemove, so a key removed by another thread meanwhile
        /// is skipped rather than disposed twice.
        /// </summary>
        private void DisposeDebouncers()
        {
            foreach(var k in _debouncers.Keys.ToList())
            {
                DebounceHandler v;
                if(_debouncers.TryRemove(k, out v))
                    v.Dispose();
            }
        }

        /// <summary>
        /// Has an event-handler signature, so it can be subscribed to a request event. Requests are
        /// dropped silently when CanControlIo is false, and errors are logged as warnings, not
        /// thrown.
        /// </summary>
        public void IoDevice_ChangeActuatorState(object sender, ActuatorEventArgs e)
        {
            if (!CanControlIo())
                return;

            try
            {
                bool changed = SetOutputState(e);

                //if the state has changed, invoke the event
                if (changed)
                {
                    OnActuatorStateChange(e);
                }
            }
            catch (System.Exception ex)
            {
                _logService.LogMessage(Settings.DeviceName + ": Error setting GPO: " + e.Port.ToString() + " => " + ex.Message, ErrorLevel.Warning, ex);
            }
        }

        protected abstract bool CanControlIo();
        /// <summary>
        /// Returns whether the output actually changed; callers raise ActuatorStateChange only on
        /// true.
        /// </summary>
        protected abstract bool SetOutputState(ActuatorEventArgs e);
    }
}
