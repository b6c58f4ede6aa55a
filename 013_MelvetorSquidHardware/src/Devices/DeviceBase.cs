/*
 * Base for hardware devices that tracks two flags, connected and operating, and folds them into
 * one DeviceState. Whenever that state changes it is sent as a DeviceStateTransitionMessage and
 * raised as DeviceStateChange. ConnectAsync runs the subclass Connect on the thread pool, then
 * PostConnectProcess builds components if needed, pushes settings and starts or stops the device
 * according to StartOperatingWhenConnected. After a failed connect with reconnect requested, or a
 * reported connection loss, StartReconnectionProcess runs a TryReconnectForever loop, guarded by a
 * lock, with capped exponential backoff and periodic reboot attempts. Disconnect clears the
 * connection-allowed flag and cancels the token so that loop ends.
 */
namespace Melvetor.Squid.Hardware.Devices
{
    using Melvetor.Squid.Contract.Enums;
    using Melvetor.Squid.Logging;
    using Melvetor.Squid.Logging.Contract;
    using Melvetor.Squid.Hardware.Contract.Devices;
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Hardware.EventArgs;
    using Melvetor.Squid.Hardware.Messages;
    using Melvetor.Squid.Lite.Utilities;
    using Melvetor.Squid.Messaging.Messages;
    using Melvetor.Squid.Messaging.Registration;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public abstract class DeviceBase<TSettings> : IDevice
        where TSettings : class, IDeviceSettings
    {
        protected bool _verboseLoggingEnabled = false;
        private bool _deviceOperating = false;
        private bool _deviceConnected = false;
        /// <summary>
        /// Minimum time in milliseconds between RebootDevice calls while the reconnect loop keeps
        /// failing. The first reboot can happen once this much time has passed since the loop
        /// started.
        /// </summary>
        protected int _rebootThresholdInMS = 60000;
        protected readonly ILogService _logService;
        protected bool StartOperatingWhenConnected = false;
        /// <summary>
        /// Upper bound in milliseconds on the wait between reconnect attempts; see
        /// BackoffDelayInSeconds.
        /// </summary>
        private readonly int _backOffDelay;
        private Task _reconnectTask;
        /// <summary>
        /// Cancelled by InternalDisconnect and replaced each time a new reconnect loop starts; the
        /// loop checks it before every attempt.
        /// </summary>
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private Task<bool> _connectTask;
        private DeviceState _deviceOperationalStatus = DeviceState.Disconnected;
        private object _reconnectionTaskStartLock = new object();
        /// <summary>
        /// Set when a reconnect is requested while a loop is still running but its token is already
        /// cancelled, so the finishing loop starts a fresh one instead of dropping the request.
        /// </summary>
        private bool _pendingReconnectTask = false;

        public event EventHandler<DeviceStateChangeEventArgs> DeviceStateChange;

        public IDeviceSettings Settings => _settings;

        /// <summary>
        /// Verbose logging is enabled only when the log service is a MelvetorLogService; any other
        /// implementation leaves it off. The initial settings are logged serialised as JSON.
        /// </summary>
        public DeviceBase(TSettings settings, ILogService logService, int backOffDelay = 5000)
        {
            _settings = settings;
            _logService = logService;
            _backOffDelay = backOffDelay;
            _verboseLoggingEnabled = (logService as MelvetorLogService)?.VerboseLoggingEnabled ?? false;
            _logService.LogMessage($"Device '{settings.DeviceName}', settings initialised '{settings.GetType().Name}': {NewtonsoftSerialiser.Current.SerializeObject(settings)}");
        }

        public abstract DeviceType DeviceType { get; }

        public abstract void RebootDevice();

        public virtual bool IsConnected()
        {
            return DeviceConnected;
        }

        public virtual bool IsOperating()
        {
            return DeviceOperating;
        }

        public virtual bool DeviceOperating
        {
            get { return _deviceOperating; }
            protected set
            {
                // Only a real change calls NotifyDeviceStateChange, so assigning the same value
                // twice raises nothing.
                if (_deviceOperating != value)
                {
                    _deviceOperating = value;
                    NotifyDeviceStateChange();
                }
            }
        }

        protected bool _isDisconnecting { get; private set; }

        public virtual bool DeviceConnected
        {
            get { return _deviceConnected; }
            protected set
            {
                // Only a real change publishes state, but _isDisconnecting below is cleared on
                // every assignment, even when the value is unchanged.
                if (_deviceConnected != value)
                {
                    _deviceConnected = value;
                    NotifyDeviceStateChange();
                }

                _isDisconnecting = false;
            }
        }

        public virtual IDeviceSettings GetSettings()
        {
            return _settings;
        }

        public virtual async Task<IDeviceSettings> GetSettingsAsync()
        {
            return _settings;
        }

        /// <summary>
        /// Settings of any other type are ignored without error.
        /// </summary>
        public void ApplySettings(IDeviceSettings settings)
        {
            if (settings is TSettings)
            {
                this.ApplySettings(settings as TSettings);
            }
        }

        /// <summary>
        /// A null argument does nothing. Components are rebuilt from the new settings every time,
        /// but the parameterless ApplySettings pushes them to hardware only while connected.
        /// Otherwise PostConnectProcess or the reconnect loop applies them after the next
        /// successful connect.
        /// </summary>
        protected virtual void ApplySettings(TSettings settings)
        {
            if (settings != null)
            {
                _logService.LogMessage($"Device '{settings.DeviceName}', settings updated '{settings.GetType().Name}': {NewtonsoftSerialiser.Current.SerializeObject(settings)}");
                _settings = settings;

                this.BuildComponents();

                if (this.DeviceConnected)
                {
                    _logService.LogMessage($"Applying settings to device '{this.Settings.DeviceName}'");
                    this.ApplySettings();
                }
            }
        }

        public async Task ApplySettingsAsync(IDeviceSettings settings)
        {
            if (settings is TSettings)
            {
                await this.ApplySettingsAsync(settings as TSettings);
            }
        }

        /// <summary>
        /// Runs synchronously: the returned task is already complete once the settings have been
        /// applied.
        /// </summary>
        public async Task ApplySettingsAsync(TSettings settings)
        {
            this.ApplySettings(settings);
        }

        /// <summary>
        ///  Connect device, and optionally never stop trying to connect
        /// </summary>
        /// <param name="reconnectForeverOnFail"></param>
        /// <param name="startOperatingOnConnect">Connect and start reader operating (if not already operating)</param>
        /// <returns>success/failure to connect on initial attempt</returns>
        public async Task<bool> ConnectAsync(bool reconnectForeverOnFail = false, bool startOperatingOnConnect = false)
        {
            // Stored before the connected check, so a later reconnect loop also uses the latest
            // choice.
            this.StartOperatingWhenConnected = startOperatingOnConnect;
            if (!this.DeviceConnected)
            {
                this._connectionAllowed = true;

                // Connect runs on the thread pool. The continuation is awaited first, so
                // PostConnectProcess has finished, including any Start or reconnect launch, before
                // the connect result is returned.
                this._connectTask = Task.Run(() =>
                {
                    return this.Connect();
                });

                await this._connectTask.ContinueWith((t) =>
                {
                    this.PostConnectProcess(t.Result, reconnectForeverOnFail);
                });

                var result = await this._connectTask;
                return result;
            }
            else
            {
                // Already connected: no new connect attempt is made; the device only starts
                // operating if asked and not already running.
                if (this.StartOperatingWhenConnected && !this.DeviceOperating)
                {
                    this.Start();
                }

                return true;
            }
        }

        /// <summary>
        /// Makes one connection attempt and reports success. It is called both from ConnectAsync
        /// and from each pass of the reconnect loop.
        /// </summary>
        protected abstract bool Connect();

        public void Disconnect()
        {
            // Cleared before the token is cancelled, so the reconnect loop exits on its next check
            // and a finishing loop does not restart itself.
            this._connectionAllowed = false;
            this.InternalDisconnect();
            if (this._pendingReconnectTask)
            {
                _logService.LogMessage($"Clearing Reconnection Process for device '{this.Settings.DeviceName}'");
                this._pendingReconnectTask = false;
            }
        }

        public abstract bool Start();

        public abstract void Stop();

        /// <summary>
        /// Order is unregister, stop operating, then disconnect, which also ends any reconnect
        /// loop. Any exception thrown inside is swallowed.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                this.Unregister();
                this.Stop();
                this.Disconnect();
            }
            catch { } //intentionally swallow exception.
        }

        protected abstract void ApplySettings();

        protected TSettings _settings { get; private set; }

        protected bool _connectionAllowed { get; private set; } = false;

        protected bool _isInitialised { get; private set; } = false;

        /// <summary>
        /// Marks the device initialised and publishes the current state even when it has not
        /// changed, so listeners learn the state after a rebuild. Handler calls go through
        /// LogIfError with a Critical message.
        /// </summary>
        protected virtual bool BuildComponents()
        {
           

            this._isInitialised = true;
            new DeviceStateTransitionMessage(this, this._deviceOperationalStatus).SendAsync();
            _logService.LogIfError(() =>
            {
                DeviceStateChange?.Invoke(this, new DeviceStateChangeEventArgs(this.Settings.Id, this._deviceOperationalStatus));
            }, $"Device '{this.Settings.DeviceName}': error in DeviceStateChange handler.", ErrorLevel.Critical);

            return this._isInitialised;
        }

        protected void StartReconnectionProcess()
        {
            lock (_reconnectionTaskStartLock)
            {
                // A loop is already running. If its token is cancelled or missing, that loop is
                // about to stop, so the request is recorded for it to pick up; otherwise the
                // running loop already covers it.
                if (_reconnectTask != null)
                {
                    if(this._tokenSource?.IsCancellationRequested ?? true)
                    {
                        this._pendingReconnectTask = true;
                    }
                    _logService.LogMessage($"Reconnection Process for device '{this.Settings.DeviceName}' already running");
                    return;
                }

                // Any previous token is cancelled and replaced, so the new loop starts with an
                // uncancelled token.
                this._tokenSource?.Cancel();
                this._tokenSource = new CancellationTokenSource();

                this._reconnectTask = Task.Run(() => this.TryReconnectForever());
            }
        }

        /// <summary>
        /// Clears both flags, which publishes Disconnected, then starts the reconnect loop
        /// regardless of how the device was first connected.
        /// </summary>
        protected void OnDeviceConnectionLost()
        {
            _logService.LogMessage($"Device '{Settings.DeviceName}' connection lost. Starting reconnect process.");
            this.DeviceOperating = false;
            this.DeviceConnected = false;

            this.StartReconnectionProcess();
        }

        /// <summary>
        /// Cancels the reconnect token; _isDisconnecting stays true until the next DeviceConnected
        /// assignment.
        /// </summary>
        protected virtual void InternalDisconnect()
        {
            this._isDisconnecting = true;
            this._tokenSource?.Cancel();
        }

        public DeviceState DeviceOperationalStatus => this._deviceOperationalStatus;

        /// <summary>
        /// Only an actual change is published. A DeviceStateTransitionMessage is sent through
        /// SendAsync without awaiting, then DeviceStateChange is raised inside LogIfError with a
        /// Critical message.
        /// </summary>
        protected void UpdateDeviceState(DeviceState newState)
        {
            if (this._deviceOperationalStatus != newState)
            {
                this._deviceOperationalStatus = newState;
                new DeviceStateTransitionMessage(this, this._deviceOperationalStatus).SendAsync();
                _logService.LogIfError(() =>
                {
                    DeviceStateChange?.Invoke(this, new DeviceStateChangeEventArgs(this.Settings.Id, this._deviceOperationalStatus));
                }, $"Device '{this.Settings.DeviceName}': error in DeviceStateChange handler.", ErrorLevel.Critical);
            }
        }

        /// <summary>
        /// Disconnected wins over Operating: a device flagged as operating but not connected
        /// reports Disconnected. Connected with operating false gives Connected.
        /// </summary>
        private void NotifyDeviceStateChange()
        {
            DeviceState state = DeviceState.Disconnected;
            if (!this.DeviceConnected)
            {
                state = DeviceState.Disconnected;
            }
            else if(this.DeviceOperating)
            {
                state = DeviceState.Operating;
            }
            else
            {
                state = DeviceState.Connected;
            }

            this.UpdateDeviceState(state);
        }

        /// <summary>
        /// Start or Stop runs only if DeviceConnected is still true after ApplySettings. If the
        /// device is connected at the end, the method returns. Otherwise, when reconnectForever is
        /// set, it starts the reconnect loop, covering both a failed connect and a connection that
        /// dropped during setup.
        /// </summary>
        private void PostConnectProcess(bool connectSuccess, bool reconnectForever)
        {
            if (connectSuccess)
            {
                if (!this._isInitialised)
                {
                    _logService.LogMessage($"Device '{Settings.DeviceName}' not yet initialised, attempting to 'BuildComponents'");
                    this.BuildComponents();
                }

                _logService.LogMessage($"Device '{Settings.DeviceName}' successfully connected.");
                this.ApplySettings();

                if (!this.StartOperatingWhenConnected)
                {
                    _logService.LogMessage($"Device '{Settings.DeviceName}' connected, but not set to automatically start");
                }

                if (this.DeviceConnected)
                {
                    if (this.StartOperatingWhenConnected)
                    {
                        this.Start();
                    }
                    else
                    {
                        this.Stop();
                    }
                }

                if (this.DeviceConnected)
                {
                    return;
                }
            }
            else
            {
                _logService.LogMessage($"Device '{Settings.DeviceName}' could not be connected");
            }

            if (reconnectForever)
            {
                _logService.LogMessage($"Device '{Settings.DeviceName}': Starting reconnection process");
                this.StartReconnectionProcess();
            }
        }

        /// <summary>
        /// Repeats until the device connects, Disconnect clears _connectionAllowed, or the token is
        /// cancelled. The inner catch logs connect errors so the finally still counts the failure.
        /// The outer catch keeps the loop going if logging or the delay throws.
        /// </summary>
        private async Task TryReconnectForever()
        {
            int failedAttempts = 0;

            DateTime lastRebootTime = DateTime.Now;

            _logService.LogMessage($"Reconnection Process for device '{this.Settings.DeviceName}' started");

            while (this._connectionAllowed && !this.DeviceConnected && !this._tokenSource.IsCancellationRequested)
            {
                try
                {
                    try
                    {
                        _logService.LogMessage($"Attempting to connect to '{this.Settings.DeviceName}'");

                        if (!this._isInitialised)
                        {
                            _logService.LogMessage($"Device '{Settings.DeviceName}' not yet initialised, attempting to 'BuildComponents'");
                            this.BuildComponents();
                        }

                        if (this.Connect())
                        {
                            _logService.LogMessage($"Device '{Settings.DeviceName}' successfully connected");
                            //device connected successfully
                            this.ApplySettings();

                            if (this.DeviceConnected)
                            {
                                if (this.StartOperatingWhenConnected)
                                {
                                    this.Start();
                                }
                                else
                                {
                                    this.Stop();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logService.LogMessage($"Device '{Settings.DeviceName}' error during connection", ErrorLevel.Critical, ex);
                    }
                    finally
                    {
                        if (!this.DeviceConnected)
                        {
                            failedAttempts++;

                            // RebootDevice is tried at most once per _rebootThresholdInMS. With
                            // the default 60000, the first reboot comes on the first failure after
                            // a minute of retrying. A failed reboot is logged and still resets the
                            // timer.
                            if ((DateTime.Now - lastRebootTime).TotalMilliseconds > this._rebootThresholdInMS)
                            {
                                try
                                {
                                    _logService.LogMessage($"Device '{Settings.DeviceName}': attempting reboot");
                                    this.RebootDevice();
                                    _logService.LogMessage($"Device '{Settings.DeviceName}': reboot success");
                                }
                                catch (Exception ex)
                                {
                                    _logService.LogMessage($"Device '{Settings.DeviceName}': error rebooting reader, {ex.Message}", ErrorLevel.Warning);
                                }
                                lastRebootTime = DateTime.Now;
                            }
                        }
                    }

                    if (!this.DeviceConnected)
                    {
                        // The delay only follows a failure; a successful attempt ends the loop at
                        // its next condition check.
                        int retryIn = this.BackoffDelayInSeconds(failedAttempts);
                        _logService.LogMessage($"Device '{Settings.DeviceName}': Connection attempt # {failedAttempts}. Will attempt to connect after {retryIn} ms");
                        await Task.Delay(retryIn);
                    }
                }
                catch (Exception ex)
                {
                    _logService.LogMessage($"Error in Reconnection Loop ('{Settings.DeviceName}')", ErrorLevel.Error, ex);
                }
            }

            // Cleared under the same lock that StartReconnectionProcess uses, so a request
            // arriving afterwards starts a new loop instead of being marked pending.
            lock (_reconnectionTaskStartLock)
            {
                this._reconnectTask = null; //complete
            }

            _logService.LogMessage($"Reconnection Process for device '{this.Settings.DeviceName}' is complete, Device is: {(this.DeviceConnected ? this.DeviceOperating ? "Operating" : "Connected" : "Disconnected")}");

            // A request recorded while this loop was stopping is honoured here, but only if
            // connecting is still allowed and the device is still down.
            if (this._connectionAllowed && !this.DeviceConnected && this._pendingReconnectTask)
            {
                _logService.LogMessage($"Restarting Reconnection Process for device '{this.Settings.DeviceName}', Device is: {(this.DeviceConnected ? "Connected" : "Disconnected")}");
                this._pendingReconnectTask = false;
                this.StartReconnectionProcess();
            }

            if (this.DeviceConnected)
            {
                this._pendingReconnectTask = false;
            }
        }

        /// <summary>
        /// The result is in milliseconds, as passed to Task.Delay: 2^(attempts+8)+500, capped at
        /// _backOffDelay. With the default 5000, attempt 1 gives 1012, attempt 2 gives 1524,
        /// attempt 3 gives 2548 and attempt 4 gives 4596. From attempt 5 onward (8692) the wait is
        /// 5000.
        /// </summary>
        private int BackoffDelayInSeconds(int connectionAttempts)
        {
            double twoToPower = Math.Pow(2, connectionAttempts + 8) + 500;//backoff
            return (int)(Convert.ToInt32(this._backOffDelay) < twoToPower ? Convert.ToInt32(this._backOffDelay) : twoToPower);
        }
    }
}
