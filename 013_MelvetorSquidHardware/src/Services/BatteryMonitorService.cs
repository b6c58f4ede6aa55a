/*
 * Tracks the device's battery charge and power source from an IBatteryStateProvider and sorts them
 * into a BatteryLevelState using two percentage thresholds. Every provider event goes through
 * Current_BatteryChanged, which caches the raw values, recomputes the level state and then
 * forwards the event to this service's own BatteryChanged subscribers. A change of level state
 * sends a DeviceBatteryStateChangeMessage. Entering a low-on-battery or critical state also raises
 * StopDeviceOperatingEvent. The constructor seeds the state from the provider's current readings,
 * and Dispose detaches from the provider.
 */
using System;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Extensions;
using Melvetor.Squid.Hardware.Messages;
using Melvetor.Squid.Messaging.Messages;

namespace Melvetor.Squid.Hardware.Services {
    public class BatteryMonitorService : IBatteryMonitorService, System.IDisposable {
        public BatteryLevelState BatteryLevelState {
            get => _batteryLevelState;
            private set {
                if (_batteryLevelState != value) {
                    _batteryLevelState = value;
                }
            }
        }

        /// <summary>
        /// Default 10; a charge at or below this is Low or Critical.
        /// </summary>
        public int StopRfidOnBatteryLevel => _stopRfidOnBatteryLevel;

        /// <summary>
        /// Default 5; a charge at or below this is Critical.
        /// </summary>
        public int StopRfidOnPowerLevel => _stopRfidOnPowerLevel;

        public PowerSource PowerSource => _powerSource;

        public BatteryStatus BatteryStatus => _batteryStatus;

        public int RemainingBatteryPercent => _remainingBatteryPercent;

        public event BatteryStateChangedEventHandler BatteryChanged;
        public event EventHandler StopDeviceOperatingEvent;

        /// <summary>
        /// Check to see if RFID can be used based on Battery Level State.
        /// </summary>
        public bool CanUseRfidReader {
            get {
                // LowOnPower and both HasCharge states still allow the reader. For example, 8% on
                // AC gives LowOnPower, so this stays true, while 8% on battery gives LowOnBattery
                // and returns false.
                return BatteryLevelState != BatteryLevelState.LowOnBattery
                    && BatteryLevelState != BatteryLevelState.CriticalOnBattery
                    && BatteryLevelState != BatteryLevelState.CriticalOnPower
                    && BatteryLevelState != BatteryLevelState.Unknown;
            }
        }

        /// <summary>
        /// Baseline for the first comparison in UpdateBatteryLevelState: if the constructor's first
        /// readings also compute HasChargeOnPower, no state-change message is sent.
        /// </summary>
        private BatteryLevelState _batteryLevelState = BatteryLevelState.HasChargeOnPower;
        private int _stopRfidOnBatteryLevel = 10;
        private int _stopRfidOnPowerLevel = 5;
        private PowerSource _powerSource = PowerSource.Ac;
        private BatteryStatus _batteryStatus = BatteryStatus.Full;
        /// <summary>
        /// Overwritten by the constructor's first update, so these defaults only hold until that
        /// call finishes.
        /// </summary>
        private int _remainingBatteryPercent = 50;
        private readonly IBatteryStateProvider _batteryStateProvider;
        public BatteryMonitorService(IBatteryStateProvider batteryStateProvider) {
            _batteryStateProvider = batteryStateProvider;

            // Runs the normal update path once with the provider's present readings, so the cached
            // fields and level state are valid before any event arrives. No handlers can be
            // attached yet, so only the state-change message can go out.
            Current_BatteryChanged(this, new BatteryStateChangedEventArgs() {
                RemainingChargePercent = _batteryStateProvider.RemainingChargePercent,
                PowerSource = _batteryStateProvider.PowerSource,
                Status = _batteryStateProvider.Status
            });

            // Removing first keeps the handler from being attached twice; removing a handler that
            // isn't attached does nothing.
            _batteryStateProvider.BatteryChanged -= Current_BatteryChanged;
            _batteryStateProvider.BatteryChanged += Current_BatteryChanged;
        }

        /// <summary>
        /// Unsubscribes and cleans up resources
        /// </summary>
        public void Dispose() {
            _batteryStateProvider.BatteryChanged -= Current_BatteryChanged;
        }

        private void Current_BatteryChanged(object sender, BatteryStateChangedEventArgs e) {
            //Update class variables so we get the latest battery info
            _remainingBatteryPercent = e.RemainingChargePercent;
            _powerSource = e.PowerSource;
            _batteryStatus = e.Status;

            // The state is recomputed before BatteryChanged is raised, so subscribers that read
            // BatteryLevelState or CanUseRfidReader see the new values.
            UpdateBatteryLevelState(e);

            //Pass the event up
            this.BatteryChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Given the latest running/battery state and battery percentage, this method
        /// determines if there are any state changes required.  If there is a state
        /// change then it will notify subscribers of this event. 
        /// </summary>
        /// <param name="e">Current battery state.</param>
        private void UpdateBatteryLevelState(BatteryStateChangedEventArgs e) {
            BatteryLevelState tempState;
            // Thresholds are inclusive. With defaults 10 and 5, 11% is HasCharge, 10% down to 6%
            // is Low, and 5% or less is Critical; each band is split by whether IsRunningOnBattery
            // holds.
            if (e.RemainingChargePercent <= _stopRfidOnBatteryLevel) {
                if (e.RemainingChargePercent <= _stopRfidOnPowerLevel) {
                    if (e.IsRunningOnBattery()) {
                        tempState = BatteryLevelState.CriticalOnBattery;
                    } else {
                        tempState = BatteryLevelState.CriticalOnPower;
                    }
                } else {
                    if (e.IsRunningOnBattery()) {
                        tempState = BatteryLevelState.LowOnBattery;
                    } else {
                        tempState = BatteryLevelState.LowOnPower;
                    }
                }
            } else {
                if (e.IsRunningOnBattery()) {
                    tempState = BatteryLevelState.HasChargeOnBattery;
                } else {
                    tempState = BatteryLevelState.HasChargeOnPower;
                }
            }

            //tempState now contains the current computed state...
            if (tempState != _batteryLevelState) {
                //Save old state
                BatteryLevelState oldState = _batteryLevelState;

                //Update our class variable with the new state
                _batteryLevelState = tempState;

                //Determine what state changed to determine what action to take
                switch (_batteryLevelState) {
                    // Transitions into these states only notify; LowOnPower belongs here since
                    // CanUseRfidReader stays true for it.
                    case BatteryLevelState.LowOnPower:
                    case BatteryLevelState.HasChargeOnBattery:
                    case BatteryLevelState.HasChargeOnPower:
                        SendStateChangeMessage(oldState, _batteryLevelState, e.RemainingChargePercent);
                        break;
                    case BatteryLevelState.LowOnBattery:
                        // Raised only when the state newly becomes LowOnBattery, before the
                        // message; further events that leave the state unchanged raise nothing.
                        StopDeviceOperatingEvent?.Invoke(this, System.EventArgs.Empty);
                        SendStateChangeMessage(oldState, _batteryLevelState, e.RemainingChargePercent);
                        break;
                    case BatteryLevelState.CriticalOnPower:
                        StopDeviceOperatingEvent?.Invoke(this, System.EventArgs.Empty);
                        SendStateChangeMessage(oldState, _batteryLevelState, e.RemainingChargePercent);
                        break;
                    case BatteryLevelState.CriticalOnBattery:
                        StopDeviceOperatingEvent?.Invoke(this, System.EventArgs.Empty);
                        SendStateChangeMessage(oldState, _batteryLevelState, e.RemainingChargePercent);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Method used to send a message to any other subscribed modules that might need to know when
        /// the battery state has changed.
        /// </summary>
        private void SendStateChangeMessage(BatteryLevelState oldState, BatteryLevelState newState, int batteryPercent) {
            // CanUseRfidReader is read after _batteryLevelState was updated, so the message
            // carries the reader permission for the new state.
            DeviceBatteryStateChangeMessage message = new DeviceBatteryStateChangeMessage(oldState, newState, batteryPercent, this.CanUseRfidReader);
            Melvetor.Squid.Messaging.Messages.MelvetorMessageExtension.Send((MelvetorMessage)message);
        }

    }
}
