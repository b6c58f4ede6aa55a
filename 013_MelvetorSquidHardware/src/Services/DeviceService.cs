using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Hardware.Extensions;
using Melvetor.Squid.Hardware.Contract.Factory;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Contract.Devices;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Hardware.Enum;

namespace Melvetor.Squid.Hardware.Services
{
    public class DeviceService : IDeviceService
    {
        protected readonly ConcurrentDictionary<Guid, IDevice> _devices = new ConcurrentDictionary<Guid, IDevice>();

        protected IDeviceServiceConfig _serviceConfig;
        protected readonly ILogService _logService;
        protected SemaphoreSlim _deviceResolveLock;

        protected IEnumerable<IDeviceFactory> _deviceFactories;

        public DeviceService(
          IDeviceServiceConfig config,
          IEnumerable<IDeviceFactory> deviceFactories,
          ILogService logService
        ) {
            _serviceConfig = config;
            _deviceFactories = deviceFactories;
            _logService = logService;
            _deviceResolveLock = new SemaphoreSlim(1, 1);
        }

        public event EventHandler<DeviceRegistrationEventArgs> DeviceRegistrationEvent;

        #region Device Management

        protected void AddDevice(IDevice device) {
            // The key is always Settings.Id, so a second device with the same id overwrites the
            // first. The new device is still announced as registered, and the displaced one is
            // neither stopped nor disconnected.
            _devices.AddOrUpdate(device.Settings.Id, device, (guid, existing) => {
                return device;
            });

            //Broadcast the fact we have added a new device
            DeviceRegistrationEvent?.Invoke(this, DeviceRegistrationEventArgs.DeviceRegistered(device));

            if(_serviceConfig.ConnectOnDeviceCreation) {
                // The returned task is not awaited, so the connection runs in the background. Any
                // failure shows up only in that task, never to the caller of Resolve or
                // RegisterDevice.
                device.ConnectAsync(_serviceConfig.ContinuallyReconnectToDevice, _serviceConfig.StartUponConnect);
            }
        }

        #endregion

        #region Registration / Resolving

        /// <summary>
        /// If <typeparamref name="T"/>(or assignable from <typeparamref name="T"/>) has already been associated previously
        /// then that object will be returned (when <paramref name="id"/> is given, only the one associated with that id).
        /// Otherwise, the device factories are asked to construct a new instance of <typeparamref name="T"/>, which is
        /// registered and returned, or null if no factory could create one.
        /// You may want to consider using <see cref="RegisterDevice{T}(IDeviceSettings)"/>
        /// </summary>
        public virtual T Resolve<T>(Guid? id = null) where T : class, IDevice {
            _deviceResolveLock.Wait();
            try {
                // Holding the lock makes the lookup, the factory attempts and AddDevice a single
                // step for this overload only. Two concurrent Resolve<T>() calls therefore cannot
                // both create a device, but the settings and DeviceType overloads never take this
                // lock.
                T deviceToResolve = id.HasValue ? _devices.Where(d => d.Key == id.Value && d.Value.IsAssignableToType<T>()).FirstOrDefault().Value as T : _devices.Where(d => d.Value.IsAssignableToType<T>()).FirstOrDefault().Value as T;
                if(deviceToResolve == null) {
                    foreach(var factory in _deviceFactories) {
                        try {
                            // Each factory is tried in enumeration order, and the first non-null
                            // result wins. A factory that throws is logged and skipped rather than
                            // aborting the search. If every factory returns null or throws, the
                            // caller gets null and nothing is registered.
                            deviceToResolve = factory.CreateDevice<T>();
                        } catch(Exception ex) {
                            _logService.LogMessage($"DeviceService: '{factory.GetType().Name}' failed to create device of type '{typeof(T).Name}'", ErrorLevel.Error, ex);
                        }
                        if(deviceToResolve != null) {
                            AddDevice(deviceToResolve);
                            break;
                        }
                    }
                }
                return deviceToResolve;
            } finally {
                _deviceResolveLock.Release();
            }
        }

        /// <summary>
        /// Registers a device by calling <see cref="Resolve{T}(Guid?)"/> with a Guid to ensure that it only returns the exact
        /// device specified in the settings. If it fails to find that device then it will attempt to create a new instance of <typeparamref name="T"/>
        /// by passing the settings to a <see cref="IDeviceFactory"/>. Once a instance has been retrieved the settings will be applied to to the device <see cref="IDevice.ApplySettings(IDeviceSettings)"/> .
        /// <seealso cref="RegisterDevice(IDeviceSettings)"/>
        /// </summary>
        public virtual T RegisterDevice<T>(IDeviceSettings settings) where T : class, IDevice {
            return Resolve<T>(settings);
        }

        /// <summary>
        /// If <typeparamref name="T"/>(or assignable from <typeparamref name="T"/>) has already been associated previously
        /// with the id in <paramref name="settings"/> then that object will be returned with the settings applied.
        /// Otherwise, a new instance of <typeparamref name="T"/> is constructed from the settings and returned, or null if
        /// no factory could create one. You may want to consider using
        /// Register with the settings object via <see cref="RegisterDevice(IDeviceSettings)"/>.
        /// </summary>
        public virtual T Resolve<T>(IDeviceSettings settings) where T : class, IDevice {
            T retVal = null;

            // The type-checked IsAvailable<T>(Guid) is used here, so if the id is present with a
            // different type, the code falls through to the factories. A device they create with
            // the same settings id then replaces the existing entry through AddOrUpdate. A null
            // settings object also goes straight to the factories.
            if(settings != null && IsAvailable<T>(settings.Id)) {
                // This re-enters the Guid overload, which takes _deviceResolveLock. Calling it
                // while already holding that lock would deadlock, because the semaphore has a
                // count of one and is not reentrant.
                retVal = Resolve<T>(settings.Id);
                retVal.ApplySettings(settings);
            } else {
                foreach(var factory in _deviceFactories) {
                    try {
                        retVal = factory.CreateDevice<T>(settings);
                    } catch(Exception ex) {
                        _logService.LogMessage($"DeviceService: '{factory.GetType().Name}' failed to create device of type '{typeof(T).Name}'", ErrorLevel.Error, ex);
                    }
                    if(retVal != null) {
                        AddDevice(retVal);
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// If a device of type <typeparamref name="T"/> with <paramref name="deviceType"/> has already been associated, then the first one found is returned.
        /// Otherwise, a new instance of <paramref name="deviceType"/> is constructed and returned.
        /// </summary>
        public virtual T Resolve<T>(DeviceType deviceType) where T : class, IDevice {

            T retVal = null;

            // When a match exists it is returned without applying any settings. Only when there is
            // no match are the factories asked to create one.
            if(IsAvailable<T>(deviceType)) {
                return (T)_devices.Where(d => d.Value.DeviceType == deviceType && d.Value.IsAssignableToType<T>()).FirstOrDefault().Value;
            } else {
                foreach(var factory in _deviceFactories) {
                    try {
                        retVal = factory.CreateDevice<T>(deviceType);
                    } catch(Exception ex) {
                        _logService.LogMessage($"DeviceService: '{factory.GetType().Name}' failed to create device of type '{typeof(T).Name}'", ErrorLevel.Error, ex);
                    }
                    if(retVal != null) {
                        AddDevice(retVal);
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Registers a device by calling <see cref="Resolve(IDeviceSettings)"/> to ensure that it only returns the exact
        /// device specified in the settings. If it fails to find that device then it will attempt to create a new instance by passing
        /// the settings to a <see cref="IDeviceFactory"/>. Once a instance has been retrieved the settings will be applied to to the device <see cref="IDevice.ApplySettings(IDeviceSettings)"/>.
        /// </summary>
        public virtual IDevice RegisterDevice(IDeviceSettings settings) {
            return Resolve(settings);
        }

        /// <summary>
        /// If a device has already been associated previously then that object will be returned. If a instance is not found for the given
        /// settings, then a this method will attempt to construct a new instances of the devices specified and return it. Otherwise, null will be returned.
        /// </summary>
        public virtual IDevice Resolve(IDeviceSettings settings) {
            IDevice retVal = null;
            // Unlike the generic overloads, settings is dereferenced here before any null check,
            // so passing null throws NullReferenceException. The null-conditional in the log
            // message below can therefore never see null.
            if(IsAvailable(settings.Id)) {
                retVal = _devices.Where(d => d.Key == settings.Id).FirstOrDefault().Value;

                retVal.ApplySettings(settings);
            } else {
                foreach(var factory in _deviceFactories) {
                    try {
                        retVal = factory.CreateDevice(settings);
                    } catch(Exception ex) {
                        _logService.LogMessage($"DeviceService: '{factory.GetType().Name}' failed to create device with settings of type '{settings?.GetType().Name}'", ErrorLevel.Error, ex);
                    }
                    if(retVal != null) {
                        AddDevice(retVal);
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// If a device has already been associated previously with <paramref name="id"/> then that object will be returned. Otherwise, null will be returned.
        /// </summary>
        public virtual IDevice Resolve(Guid id) {
            IDevice retVal = null;
            if(IsAvailable(id)) {
                return _devices.Where(d => d.Key == id).FirstOrDefault().Value;
            }

            return retVal;
        }

        /// <summary>
        /// If a device with <paramref name="deviceType"/> has already been associated previously then the first one found will be returned.
        /// Otherwise, a new instance of <paramref name="deviceType"/> is constructed and returned, or null if no factory could create one.
        /// </summary>
        public virtual IDevice Resolve(DeviceType deviceType) {
            IDevice retVal = null;
            if(IsAvailable(deviceType)) {
                // An existing device is returned as it is, and no settings are reapplied, unlike
                // Resolve(IDeviceSettings).
                return _devices.Where(d => d.Value?.DeviceType == deviceType).FirstOrDefault().Value;
            } else {
                foreach(var factory in _deviceFactories) {
                    try {
                        retVal = factory.CreateDevice(deviceType);
                    } catch(Exception ex) {
                        _logService.LogMessage($"DeviceService: '{factory.GetType().Name}' failed to create device of type '{deviceType}'", ErrorLevel.Error, ex);
                    }
                    if(retVal != null) {
                        AddDevice(retVal);
                        break;
                    }
                }
            }
            return retVal;
        }

        #endregion

        #region Device Lifetime Free Methods

        /// <summary>
        /// Determines if any device has been created.
        /// </summary>
        /// <param name="deviceName">Optional name for a device or whether we need ANY instance</param>
        public bool IsAvailable(string deviceName = null) {
            if(string.IsNullOrEmpty(deviceName)) {
                // With no name, only the first entry in enumeration order is checked, and it must
                // also be connected. With one connected device and one disconnected device, the
                // answer depends on dictionary order. The named branch ignores connection state
                // altogether.
                return _devices.Any() ? _devices.FirstOrDefault().Value?.IsConnected() == true : false;
            } else {
                var associationToResolve = _devices.FirstOrDefault(kv => string.Equals(kv.Value.Settings.DeviceName, deviceName));
                return associationToResolve.Value != null;
            }
        }

        /// <summary>
        /// Determines if any device of type <typeparamref name="T"/> has been created.
        /// </summary>
        /// <param name="deviceName">Optional name for a device or whether we need ANY instance</param>
        public bool IsAvailable<T>(string deviceName = null) where T : IDevice {
            KeyValuePair<Guid, IDevice> associationToResolve;
            // An empty name is treated like null and matches any device assignable to T.
            // Connection state is not considered here, unlike the parameterless IsAvailable.
            if(String.IsNullOrEmpty(deviceName)) {
                associationToResolve = _devices.FirstOrDefault(d => d.Value.IsAssignableToType<T>());
            } else {
                associationToResolve = _devices.FirstOrDefault(d => string.Equals(d.Value.Settings.DeviceName, deviceName) && d.Value.IsAssignableToType<T>());
            }
            return associationToResolve.Value != null;
        }

        /// <summary>
        /// Determines if ANY instance of <typeparamref name="T"/> has been constructed that has the given <paramref name="id"/>.
        /// </summary>
        /// <param name="id">Guid of the device</param>
        public bool IsAvailable<T>(Guid id) where T : IDevice {
            KeyValuePair<Guid, IDevice> associationToResolve;
            associationToResolve = _devices.FirstOrDefault(d => object.Equals(d.Key, id) && d.Value.IsAssignableToType<T>());
            return associationToResolve.Value != null;
        }

        /// <summary>
        /// Determines if any instance with <paramref name="id"/> has been constructed.
        /// </summary>
        public bool IsAvailable(Guid id) {
            var associationToResolve = _devices.FirstOrDefault(d => object.Equals(d.Key, id));
            return associationToResolve.Value != null;
        }


        /// <summary>
        /// Determines if ANY instance of a type or subtype of <typeparamref name="T"/>
        /// has been constructed that has the given <paramref name="deviceType"/>
        /// </summary>
        /// <param name="deviceType">The device type</param>
        public bool IsAvailable<T>(DeviceType deviceType) where T : IDevice {
            KeyValuePair<Guid, IDevice> associationToResolve;
            associationToResolve = _devices.FirstOrDefault(d => d.Value?.DeviceType == deviceType && d.Value.IsAssignableToType<T>());
            return associationToResolve.Value != null;
        }

        /// <summary>
        /// Determines if ANY instance has been constructed that has the given <paramref name="deviceType"/>
        /// </summary>
        public bool IsAvailable(DeviceType deviceType) {
            var associationToResolve = _devices.FirstOrDefault(d => d.Value?.DeviceType == deviceType);
            return associationToResolve.Value != null;
        }

        #endregion

        #region Device Service Lifetime Free Methods

        /// <summary>
        /// Unregister, stop and disconnect the a instance of type <typeparamref name="T"/> if it's stored in the device service.
        /// If no name is specified the method will release the first one it finds.
        /// </summary>
        public bool UnregisterDevice<T>(string deviceName = null) where T : IDevice {
            return Release<T>(deviceName);
        }

        /// <summary>
        /// Release the a instance of type <typeparamref name="T"/> that the device service holds onto, then stop and disconnect it.
        /// If no name is specified the method will release the first one it finds.
        /// </summary>
        public bool Release<T>(string deviceName = null) where T : IDevice {
            // An explicit null name matches any device of type T, but an empty string is compared
            // literally against DeviceName. This differs from IsAvailable<T>, which treats empty
            // the same as null. Which device counts as "first" follows the dictionary's
            // enumeration order, which is not insertion order.
            var associationToResolve = deviceName != null ? _devices.FirstOrDefault(d => string.Equals(d.Value.Settings.DeviceName, deviceName) && d.Value.IsAssignableToType<T>()) : _devices.FirstOrDefault(d => d.Value.IsAssignableToType<T>());
            if(associationToResolve.Value != null) {
                _devices.TryRemove(associationToResolve.Key, out var device);

                //Broadcast the fact we have removed a device
                DeviceRegistrationEvent?.Invoke(this, DeviceRegistrationEventArgs.DeviceUnregistered(device));

                device?.Stop();
                device?.Disconnect();
            }

            // The result is true whether or not anything matched or was removed, so callers cannot
            // use it to detect an absent device.
            return true;
        }

        /// <summary>
        /// Unregisters, stops and disconnects the a device with the provided <paramref name="id"/> if the device service has one stored.
        /// </summary>
        public bool UnregisterDevice(Guid id) {
            return Release(id);
        }

        /// <summary>
        /// Release the a device with the provided <paramref name="id"/> that the device service holds onto, then stop and disconnect it.
        /// </summary>
        public bool Release(Guid id) {
            var associationToResolve = _devices.FirstOrDefault(d => d.Key == id);
            if(associationToResolve.Value != null) {
                _devices.TryRemove(associationToResolve.Key, out var device);

                //Broadcast the fact we have removed a device
                DeviceRegistrationEvent?.Invoke(this, DeviceRegistrationEventArgs.DeviceUnregistered(device));

                device?.Stop();
                device?.Disconnect();
            }

            return true;
        }

        /// <summary>
        /// Release the given list of devices that the device service holds onto, then stop and disconnect them.
        /// </summary>
        public bool UnRegisterDevices(IEnumerable<Guid> ids) {
            if(ids == null) {
                return false;
            }

            // Starting at true and combining with |= means the total stays true for any non-empty
            // or empty list. Only a null list yields false.
            bool result = true;

            foreach(var id in ids) {
                result |= UnregisterDevice(id);
            }

            return result;
        }

        
        public bool UnRegisterAllDevices() {
            // Ids are copied to a list first so that removals during the loop do not depend on
            // enumerating the live dictionary.
            var ids = _devices.Select(d => d.Key).ToList();
            return UnRegisterDevices(ids);
        }

        #endregion

        #region Device Management

        public virtual ISensor GetSensorById(Guid id) {
            var devices = _devices.Where(x => x.Value.IsAssignableToType<IIoDevice>()).ToList();
            // Every IO device is searched and all matches are collected, so if two devices expose
            // the same sensor id, the first in enumeration order is returned.
            var sensors = devices.SelectMany(x => ((IIoDevice)x.Value).Sensors.Where(y => y.Id == id)).ToList();
            return sensors.FirstOrDefault();
        }

        public virtual IActuator GetActuatorById(Guid id) {
            var devices = _devices.Where(x => x.Value.IsAssignableToType<IIoDevice>()).ToList();
            var actuators = devices.SelectMany(x => ((IIoDevice)x.Value).Actuators.Where(y => y.Id == id)).ToList();
            return actuators.FirstOrDefault();
        }

        public virtual IEnumerable<ISensor> GetSensorListById(IEnumerable<Guid> ids) {
            var devices = _devices.Where(x => x.Value.IsAssignableToType<IIoDevice>()).ToList();
            // The result is returned unmaterialized, so ids is enumerated once per sensor whenever
            // the caller iterates. Those calls see each device's current Sensors, not a snapshot,
            // although the device list itself was fixed above.
            var sensors = devices.SelectMany(x => ((IIoDevice)x.Value).Sensors.Where(y => ids.Contains(y.Id)));
            return sensors;
        }

        public virtual IEnumerable<IActuator> GetActuatorListById(IEnumerable<Guid> ids) {
            var devices = _devices.Where(x => x.Value.IsAssignableToType<IIoDevice>()).ToList();
            var actuators = devices.SelectMany(x => ((IIoDevice)x.Value).Actuators.Where(y => ids.Contains(y.Id)));
            return actuators;
        }

        public virtual IList<ISensor> GetAllSensors() {
            var allDevices = _devices.Where(x => x.Value.IsAssignableToType<IIoDevice>()).ToList();
            var allSensors = allDevices.SelectMany(x => ((IIoDevice)x.Value).Sensors);
            return allSensors.ToList();
        }

        public virtual IList<IActuator> GetAllActuators() {
            var allDevices = _devices.Where(x => x.Value.IsAssignableToType<IIoDevice>()).ToList();
            var allActuators = allDevices.SelectMany(x => ((IIoDevice)x.Value).Actuators);
            return allActuators.ToList();
        }

        public virtual IAntenna GetAntennaById(Guid id) {
            var devices = _devices.Where(x => x.Value.IsAssignableToType<IUhfReader>()).ToList();
            var sensors = devices.SelectMany(x => ((IUhfReader)x.Value).Antennas.Where(y => y.Id == id)).ToList();
            return sensors.FirstOrDefault();
        }

        public virtual IEnumerable<IAntenna> GetAntennaListById(IEnumerable<Guid> ids) {
            var devices = _devices.Where(x => x.Value.IsAssignableToType<IUhfReader>()).ToList();
            var sensors = devices.SelectMany(x => ((IUhfReader)x.Value).Antennas.Where(y => ids.Contains(y.Id)));
            return sensors;
        }

        public virtual IList<IAntenna> GetAllAntennas() {
            var allDevices = _devices.Where(x => x.Value.IsAssignableToType<IUhfReader>()).ToList();
            var allAntenna = allDevices.SelectMany(x => ((IUhfReader)x.Value).Antennas);
            return allAntenna.ToList();
        }

        #endregion

        public IEnumerable<IDevice> GetDevices() {
            // This is a live, thread-safe view of the values, so devices added or removed later
            // can appear while the caller enumerates.
            return _devices.Values;
        }

        #region IIoData Innteraction

        public async Task<bool> ConnectAllDevices(bool reconnectForeverOnFail = false, bool startOperatingOnConnect = true) {
            List<Task<bool>> tasks = new List<Task<bool>>();
            // All connections start together and are then awaited. A connect task that faults
            // makes the await throw rather than return false. The result is true only if every
            // device reports success, and it is also true when there are no devices.
            _devices.Values.ToList().ForEach(d => {
                tasks.Add(d.ConnectAsync(reconnectForeverOnFail, startOperatingOnConnect));
            });

            var results = await Task.WhenAll(tasks.ToArray());
            return results.All(x => x);
        }

        public void DisconnectAllDevices() {
            _devices.Values.ToList().ForEach(d => d?.Disconnect());
        }

        public bool StartAllDevices() {
            bool retVal = true;
            // A null device counts as started. A device returning false makes the result false,
            // but the remaining devices are still started.
            _devices.Values.ToList().ForEach(d => retVal &= d?.Start() ?? true);
            return retVal;
        }

        public void StopAllDevices() {
            _devices.Values.ToList().ForEach(d => d?.Stop());
        }

        #endregion
    }
}
