/*
 * Models a digital output as a logical active or inactive switch, mapped onto a physical high or
 * low level by its polarity. Construction sets the polarity and starts the output inactive. Each
 * SetState call stores the new level and builds event args. It then passes them first to the
 * source's IoDevice_ChangeActuatorState and then to ActuatorEvent subscribers.
 */
using System;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Enum;

namespace Melvetor.Squid.Hardware.Devices.Components
{
    public class GpoActuator : IActuator, IDisposable
    {
        private IActuatorSource _source;
        /// <summary>
        /// The level opposite ActiveState, kept so that an inactive request can be turned back into
        /// a physical level.
        /// </summary>
        private GpioState _inactiveState;

        public GpoActuator(IActuatorSource source, Guid id, int port, bool activeHigh, string name)
        {
            _source = source;
            Id = id;
            Port = port;
            ConfigureActiveState(activeHigh);
            Name = name;
        }

        /// <summary>
        /// Also resets the output to inactive. For example, activeHigh false gives ActiveState Low
        /// and CurrentState High, so CurrentStatus reads Inactive.
        /// </summary>
        public void ConfigureActiveState(bool activeHigh)
        {
            ActiveState = activeHigh ? GpioState.High : GpioState.Low;
            CurrentState = _inactiveState = activeHigh ? GpioState.Low : GpioState.High;
        }

        public Guid Id { get; }
        public int Port { get; }
        public GpioState ActiveState { get; private set; }
        public GpioState CurrentState { get; private set; }
        public string Name { get; private set; }

        public GpioStatus CurrentStatus => CurrentState == ActiveState ? GpioStatus.Active : GpioStatus.Inactive;

        public void SetState(bool active)
        {
            CurrentState = active ? ActiveState : _inactiveState;
            // State reports the raw level, true only for High, whatever the polarity; Status
            // reports the logical view.
            OnActuatorEvent(new ActuatorEventArgs()
            {
                ActuatorId = Id,
                Port = Port,
                State = CurrentState == GpioState.High,
                Status = CurrentState == ActiveState ? GpioStatus.Active : GpioStatus.Inactive,
                Name = Name
            });
        }

        public void SetState(GpioStatus state)
        {
            // Any status other than Active maps to the inactive level.
            CurrentState = state == GpioStatus.Active ? ActiveState : _inactiveState;
            OnActuatorEvent(new ActuatorEventArgs()
            {
                ActuatorId = Id,
                Port = Port,
                State = CurrentState == GpioState.High,
                Status = CurrentState == ActiveState ? GpioStatus.Active : GpioStatus.Inactive,
                Name = Name
            });
        }

        public event EventHandler<ActuatorEventArgs> ActuatorEvent;
        protected virtual void OnActuatorEvent(ActuatorEventArgs e)
        {
            // The source is called directly, before any event subscriber runs.
            _source?.IoDevice_ChangeActuatorState(this, e);
            ActuatorEvent?.Invoke(this, e);
        }

        public void Dispose()
        {
            try
            {
                if (_source != null)
                    this.ActuatorEvent -= _source.IoDevice_ChangeActuatorState;
            }
            catch
            {
                // ignored
            }
        }
    }
}
