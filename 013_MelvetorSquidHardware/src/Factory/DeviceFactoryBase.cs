/*
 * Provides a base device factory. Its generic CreateDevice overloads build T by reflection and
 * turn every construction failure into null. The DeviceType and settings overloads return null
 * until a subclass overrides them. Subclasses must implement ConstructDevice, which the base
 * itself never calls.
 */
using System;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Factory;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Logging.Contract;
using JetBrains.Annotations;

namespace Melvetor.Squid.Hardware.Factory
{
    public abstract class DeviceFactoryBase : IDeviceFactory
    {
        protected readonly ILogService _logService;

        public DeviceFactoryBase([NotNull] ILogService logService)
        {
            _logService = logService;
        }

        public virtual T CreateDevice<T>() where T : class, IDevice
        {
            try
            {
                // Needs a public parameterless constructor on T. An interface or abstract T
                // throws, and the catch turns that into null.
                var device = (T)Activator.CreateInstance(typeof(T));
                return device;
            }
            catch (Exception)
            {
                return default;
            }
        }

        public virtual T CreateDevice<T>(IDeviceSettings settings) where T : class, IDevice
        {
            try
            {
                // Passes settings as the only constructor argument, so T needs a matching
                // single-parameter constructor.
                var device = (T)Activator.CreateInstance(typeof(T), settings);
                return device;
            }
            catch (Exception)
            {
                return default;
            }
        }

        public virtual T CreateDevice<T>(DeviceType deviceType) where T : class, IDevice
        {
            return default;
        }

        public virtual IDevice CreateDevice(DeviceType deviceType)
        {
            return null;
        }

        public virtual IDevice CreateDevice(IDeviceSettings settings)
        {
            return null;
        }

        protected abstract IDevice ConstructDevice(IDeviceSettings settings);
    }
}
