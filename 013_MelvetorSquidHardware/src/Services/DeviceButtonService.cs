/*
 * Merges key events from any number of registered button providers into one KeyEvent stream,
 * raised in arrival order on a background task. Provider handlers only enqueue under _queueLock
 * and start the processing task if none is running. The task raises KeyEvent for the head of the
 * queue under the same lock and dequeues it afterwards. When the queue empties it clears
 * _queueProcessor, so the next event starts a new task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Lite.Threading;
using Melvetor.Squid.Hardware.Contract.Provider;

namespace Melvetor.Squid.Hardware.Services {
    public class DeviceButtonService : IDeviceButtonService {
        public event EventHandler<DeviceButtonEventArgs> KeyEvent;

        private readonly List<IDeviceButtonEventProvider> _deviceButtonEventProviders = new List<IDeviceButtonEventProvider>();
        private readonly Queue<DeviceButtonEventArgs> _pendingEvents = new Queue<DeviceButtonEventArgs>();
        private readonly ThreadLocker _queueLock = new ThreadLocker();
        private Task _queueProcessor;

        /// <summary>
        /// Each call subscribes again, so a provider registered twice queues each of its events
        /// twice.
        /// </summary>
        public void RegisterDeviceButtonEventProvider(IDeviceButtonEventProvider provider) {
            provider.KeyEvent += this.Provider_KeyEvent;
            _deviceButtonEventProviders.Add(provider);
        }

        private void Provider_KeyEvent(object sender, DeviceButtonEventArgs e) {
            _queueLock.GetLock();
            try {
                _pendingEvents.Enqueue(e);
                KickQueueProcessor();
            } catch (Exception) {
            }
            finally {
                _queueLock.ReleaseLock();
            }
        }

        private void KickQueueProcessor() {
            if (_queueProcessor == null) {
                // Called only under _queueLock, so a second task is not started while
                // _queueProcessor is set.
                _queueProcessor = Task.Run(() => this.ProcessQueuedEvents());
            }
        }

        private void ProcessQueuedEvents() {
            while (_pendingEvents.Count > 0) {
                _queueLock.GetLock();
                try {
                    var eventArgs = _pendingEvents.Peek();
                    try {
                        this.KeyEvent?.Invoke(this, eventArgs);

                        _pendingEvents.Dequeue();

                        if (_pendingEvents.Count == 0) {
                            // Cleared under the lock in the same step that finds the queue empty,
                            // so an event enqueued afterwards sees null and starts a new task.
                            _queueProcessor = null;
                            break;
                        }
                    } catch (Exception) {
                    }
                } catch (Exception) {
                }
                finally {
                    _queueLock.ReleaseLock();
                }
            }
        }
    }
}
