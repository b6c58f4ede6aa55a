using System.Linq;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Enum;

namespace Melvetor.Squid.Hardware.Extensions
{
    public static class IoDeviceExtensions
    {
        /// <summary>
        /// Passes the raw state with no polarity mapping, and with a null sender.
        /// </summary>
        public static void SetActuatorState(this IIoDevice ioDevice, int portNo, bool state)
        {
            ioDevice.IoDevice_ChangeActuatorState(null, new ActuatorEventArgs { Port = portNo, State = state });
        }

        /// <summary>
        /// Maps logical state through the actuator's ActiveState. If ActiveState is High, output
        /// is true when state is Active. Otherwise the output is inverted. With no actuator on that
        /// port, nothing happens.
        /// </summary>
        public static void SetActuatorState(this IIoDevice ioDevice, int portNo, GpioStatus state)
        {
            var device = ioDevice.Actuators.FirstOrDefault(x => x.Port == portNo);
            if (device != null)
            {
                ioDevice.IoDevice_ChangeActuatorState(null, new ActuatorEventArgs { Port = portNo, State = device.ActiveState == GpioState.High ? state == GpioStatus.Active : !(state == GpioStatus.Active) });
            }
        }
    }
}
