/*
 * Creates simulated UHF readers and simulated IO devices. The reader gets the sound, notify,
 * license, battery monitor and log services, while the IO device gets only the log service. A
 * request is matched by the requested type T, by DeviceType or by settings type, and
 * ConstructDevice maps a settings object to its simulator. Anything that is not simulated falls
 * through to the base class. Construction errors are logged and turned into null rather than
 * thrown.
 */
using System;
using JetBrains.Annotations;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.Extensions;
using Melvetor.Squid.Hardware.Mocks;
using Melvetor.Squid.Logging.Contract;

namespace Melvetor.Squid.Hardware.Factory
{
    public class SimulatedDeviceFactory : DeviceFactoryBase
    {
        protected readonly ISoundService _soundService;
        protected readonly INotifyService _notifyService;
        protected readonly ILicenseService _licenseService;
        /// <summary>
        /// May be null. It is passed through unchanged to each simulated reader.
        /// </summary>
        protected readonly IBatteryMonitorService _batteryMonitorService;

        public SimulatedDeviceFactory([NotNull]ISoundService soundService, INotifyService notifyService, [NotNull]ILicenseService licenseService, [CanBeNull]IBatteryMonitorService batteryMonitorService, [NotNull]ILogService logService)
            : base(logService)
        {
            _soundService = soundService;
            _notifyService = notifyService;
            _licenseService = licenseService;
            _batteryMonitorService = batteryMonitorService;
        }

        /// <summary>
        /// Returns null for any settings type other than the two simulated ones, including null
        /// settings.
        /// </summary>
        protected override IDevice ConstructDevice(IDeviceSettings settings)
        {
            switch (settings)
            {
                case SimulatedUhfReaderSettings _
                    when settings is SimulatedUhfReaderSettings simulatedUhfReaderSettings:
                    return new SimulatedUhfReader(simulatedUhfReaderSettings, _soundService, _notifyService, _licenseService, _batteryMonitorService, _logService);

                case SimulatedIoDeviceSettings _
                    when settings is SimulatedIoDeviceSettings simulatedIoDeviceSettings:
                    return new SimulatedIoDevice(simulatedIoDeviceSettings, _logService);
            }

            return null;
        }

        /// <summary>
        /// T must be a UHF or IO interface that the simulator type itself satisfies. For example, T
        /// = IUhfReader gives a SimulatedUhfReader built with null settings. A T that fails both
        /// tests falls through with default(T), which is null because T is a class.
        /// </summary>
        public override T CreateDevice<T>()
        {
            try
            {
                var device = default(T);

                if (typeof(IUhfReader).IsAssignableFrom(typeof(T)) && typeof(T).IsAssignableFrom(typeof(SimulatedUhfReader)))
                {
                    device = (T)(object)new SimulatedUhfReader(null, _soundService, _notifyService, _licenseService, _batteryMonitorService, _logService);
                }
                else if (typeof(IIoDevice).IsAssignableFrom(typeof(T)) && typeof(T).IsAssignableFrom(typeof(SimulatedIoDevice)))
                {
                    device = (T)(object)new SimulatedIoDevice(null, _logService);
                }

                return device;
            }
            catch (Exception exception)
            {
                _logService.LogMessage($"SimulatedDeviceFactory => Error resolving device implementing '{typeof(T).Name}'", ErrorLevel.ERROR, exception);
                return default;
            }
        }

        public override T CreateDevice<T>(IDeviceSettings settings)
        {
            try
            {
                var device = default(T);

                // && binds tighter than ||, so this reads as two whole clauses: a
                // reader-compatible T with reader settings, or an IO-compatible T with IO
                // settings. A mismatched pair, such as a reader T with IO settings, returns null.
                if (typeof(IUhfReader).IsAssignableFrom(typeof(T))
                    && typeof(T).IsAssignableFrom(typeof(SimulatedUhfReader))
                    && settings is SimulatedUhfReaderSettings
                    || typeof(IIoDevice).IsAssignableFrom(typeof(T))
                    && typeof(T).IsAssignableFrom(typeof(SimulatedIoDevice))
                    && settings is SimulatedIoDeviceSettings)
                {
                    // ConstructDevice returns IDevice, so this cast relies on the checks above
                    // having matched T to the simulator that gets built.
                    device = (T)ConstructDevice(settings);
                }

                return device;
            }
            catch (Exception exception)
            {
                _logService.LogMessage($"SimulatedDeviceFactory => Error resolving device implementing '{typeof(T).Name}'", ErrorLevel.ERROR, exception);
                return default;
            }
        }

        /// <summary>
        /// The DeviceType only decides whether simulation is used, and T chooses which simulator is
        /// built. So DeviceType.SimulatedIoDevice with T = IUhfReader yields a simulated reader.
        /// </summary>
        public override T CreateDevice<T>(DeviceType deviceType)
        {
            if (deviceType.IsSimulatedDevice())
            {
                return CreateDevice<T>();
            }

            // Non-simulated types go to the base parameterless overload, which tries to create T
            // itself by reflection.
            return base.CreateDevice<T>();
        }

        /// <summary>
        /// Here the DeviceType alone picks the simulator, unlike in the generic overload. Both
        /// simulators are built with null settings.
        /// </summary>
        public override IDevice CreateDevice(DeviceType deviceType)
        {
            if (deviceType.IsSimulatedDevice())
            {
                try
                {
                    IDevice device = null;

                    switch (deviceType)
                    {
                        case DeviceType.SimulatedIoDevice:
                            device = new SimulatedIoDevice(null, _logService);
                            break;

                        case DeviceType.SimulatedUhfReader:
                            device = new SimulatedUhfReader(null, _soundService, _notifyService, _licenseService, _batteryMonitorService, _logService);
                            break;
                    }
                    return device;
                }
                catch (Exception exception)
                {
                    _logService.LogMessage($"{nameof(SimulatedDeviceFactory)} => Error resolving device of device type '{deviceType}'", ErrorLevel.ERROR, exception);
                    // After logging, falls back to the base overload, which returns null.
                    return base.CreateDevice(deviceType);
                }
            }
            return base.CreateDevice(deviceType);
        }

        public override IDevice CreateDevice(IDeviceSettings settings)
        {
            // Accepts only the two simulated settings types. Other settings, including null, go to
            // the base overload and return null.
            if (settings is SimulatedUhfReaderSettings || settings is SimulatedIoDeviceSettings)
            {
                try
                {
                    IDevice device = null;
                    device = ConstructDevice(settings);
                    return device;
                }
                catch (Exception exception)
                {
                    _logService.LogMessage($"SimulatedDeviceFactory => Error resolving device with settings '{settings?.GetType().Name}'", ErrorLevel.ERROR, exception);
                    return base.CreateDevice(settings);
                }
            }
            return base.CreateDevice(settings);
        }
    }
}
