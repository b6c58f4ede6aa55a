/*
 * Turns raw state changes from a shared sensor source into per-sensor events. Each source event is
 * checked against a predicate, which by default matches the port, and is stored as this sensor's
 * CurrentState. It is then re-raised as SensorEvent with the sensor's Id and an active or inactive
 * status based on the configured polarity. Dispose detaches the sensor from the source.
 */
using System;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;

namespace Melvetor.Squid.Hardware.Devices.Components
{
    public class GpiSensor : ISensor
    {
        private ISensorSource _source;
        /// <summary>
        /// Decides which source events belong to this sensor; rejected events leave CurrentState
        /// untouched.
        /// </summary>
        private readonly Predicate<SensorEventArgs> _filter;
        private GpioState _inactiveState;

        public GpiSensor(ISensorSource source, Predicate<SensorEventArgs> filter, Guid id, int port, bool activeHigh, string name)
        {
            _source = source;
            _filter = filter;
            // Removing before adding means the handler is attached to the source at most once.
            _source.SensorStateChange -= Source_SensorSourceEvent;
            _source.SensorStateChange += Source_SensorSourceEvent;

            Id = id;

            ConfigureActiveState(activeHigh);
            Port = port;
            Name = name;
        }

        public GpiSensor(ISensorSource source, Guid id, int port, bool activeHigh, string name)
        {
            _source = source;
            // Default filter: accept only events whose port equals this sensor's port.
            _filter = s => s.Port == port;
            _source.SensorStateChange -= Source_SensorSourceEvent;
            _source.SensorStateChange += Source_SensorSourceEvent;

            Id = id;

            ConfigureActiveState(activeHigh);
            Port = port;
            Name = name;
        }

        public void ConfigureActiveState(bool activeHigh)
        {
            ActiveState = activeHigh ? GpioState.True : GpioState.False;
            // Resets CurrentState to the inactive level, so a reconfigured sensor reports Inactive
            // until the next source event; for example, activeHigh false gives ActiveState False
            // and CurrentState True.
            _inactiveState = CurrentState = ActiveState == GpioState.True ? GpioState.False : GpioState.True;
        }

        private void Source_SensorSourceEvent(object sender, SensorEventArgs e)
        {
            if (_filter.Invoke(e))
            {
                // CurrentState is updated even when nothing is subscribed to SensorEvent.
                CurrentState = e.State ? GpioState.True : GpioState.False;
                var handler = SensorEvent;
                if (handler != null)
                {
                    // The source's event args object is changed in place before it is forwarded;
                    // for example, on an active-low sensor, State false gives CurrentState False,
                    // which equals ActiveState, so Status is Active.
                    e.Status = CurrentStatus;
                    e.SensorId = Id;
                    handler.Invoke(this, e);
                }
            }
        }

        /// <summary>
        /// Only detaches from the source; a failure while unsubscribing is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_source != null)
                {
                    _source.SensorStateChange -= Source_SensorSourceEvent;
                }
            }
            catch (Exception)
            {
                //Failing to remove the event handler should not prevent cleanup
            }
        }

        public Guid Id { get; set; }
        public int Port { get; }
        public string Name { get; private set; }
        public GpioState ActiveState { get; private set; }
        public GpioState CurrentState { get; private set; }
        public GpioStatus CurrentStatus => CurrentState == ActiveState ? GpioStatus.Active : GpioStatus.Inactive;
        public bool IsActive => CurrentState == ActiveState;

        public event EventHandler<SensorEventArgs> SensorEvent;

    }
}
