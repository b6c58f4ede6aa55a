/*
 * Adds sensor and actuator lists to a device and ties I/O control to the operating flag.
 * CanControlIo is true only while the device is operating, Stop disables all actuators, and Start
 * reports success without further work. When DeviceOperating turns true, sensor states are read
 * and actuator states reinitialised on a background task, so the setter returns without waiting
 * for the hardware.
 */
namespace Melvetor.Squid.Hardware.Devices
{
    using Melvetor.Squid.Logging.Contract;
    using Melvetor.Squid.Hardware.Contract.Devices;
    using Melvetor.Squid.Hardware.Enum;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public abstract class IoDeviceBase<TSettings> : IoDeviceBaseCore<TSettings>, IIoDevice
        where TSettings : class, IIoDeviceSettings
    {
        public override bool DeviceOperating
        {
            get { return base.DeviceOperating; }
            protected set
            {
                if (base.DeviceOperating != value)
                {
                    base.DeviceOperating = value;
                    if (value)
                    {
                        // Runs only on a change to true, after the base setter has already
                        // published the new state.
                        Task.Run(() =>
                        {
                            this.GetAllSensorStates();
                            this.ReInitActuatorStates();
                        });
                    }
                }
            }
        }

        public IoDeviceBase(TSettings settings, ILogService logService, int backOffDelay) : base(settings, logService, backOffDelay)
        {
            this.Sensors = new List<ISensor>();
            this.Actuators = new List<IActuator>();
        }

        public override bool Start()
        {
            return true;
        }

        public override void Stop()
        {
            this.DisableAllActuators();
        }

        protected override bool CanControlIo()
        {
            return this.DeviceOperating;
        }
    }
}
