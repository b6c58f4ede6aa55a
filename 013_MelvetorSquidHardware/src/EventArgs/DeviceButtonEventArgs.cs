/*
 * Carries a device button event as plain integers, so button codes and states from different enum
 * types share one event type. The source is recorded either as the runtime type of an event object
 * or as a DeviceType, depending on which constructor or SetButtonParams overload is used; the
 * other stays unset. GetButtonCodeAs and GetButtonStateAs map the stored integers back to an enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvetor.Squid.Hardware.Enum;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class DeviceButtonEventArgs : System.EventArgs
    {
        public DeviceType? EventDeviceType { get; private set; } = null;

        public Type EventType { get; private set; }

        public int ButtonCode { get; private set; }

        public int ButtonState { get; private set; }

        public DeviceButtonEventArgs(object eventObject, int buttonCode, int buttonState)
        {
            EventType = eventObject.GetType();
            ButtonCode = buttonCode;
            ButtonState = buttonState;
        }

        public DeviceButtonEventArgs() { }

        /// <summary>
        /// Unboxing to int throws InvalidCastException unless the enum's underlying type is int;
        /// returns this so it can chain after the parameterless constructor.
        /// </summary>
        public DeviceButtonEventArgs SetButtonParams<TCode, TState>(object eventObject, TCode buttonCode, TState buttonState)
            where TCode : struct, System.Enum
            where TState : struct, System.Enum
        {
            EventType = eventObject.GetType();
            ButtonCode = (int)(object)buttonCode;
            ButtonState = (int)(object)buttonState;

            return this;
        }

        public DeviceButtonEventArgs SetButtonParams<TCode, TState>(DeviceType eventDeviceType, TCode buttonCode, TState buttonState)
            where TCode : struct, System.Enum
            where TState : struct, System.Enum
        {
            EventDeviceType = eventDeviceType;
            ButtonCode = (int)(object)buttonCode;
            ButtonState = (int)(object)buttonState;

            return this;
        }

        /// <summary>
        /// Yields null when ButtonCode matches no declared member of T, e.g. ButtonCode 7 against
        /// an enum that defines only 0 and 1.
        /// </summary>
        public T? GetButtonCodeAs<T>() where T : struct, System.Enum
        {
            var map = ToValueDictionary<T>();
            return map.ContainsKey(ButtonCode) ? map[ButtonCode] : (T?)null;
        }

        public T? GetButtonStateAs<T>() where T : struct, System.Enum
        {
            var map = ToValueDictionary<T>();
            return map.ContainsKey(ButtonState) ? map[ButtonState] : (T?)null;
        }

        /// <summary>
        /// Exact type match only: an event object of a derived type does not match its base type.
        /// </summary>
        public bool IsEventOfType<T>() => EventType == typeof(T);

        public bool IsEventFromDeviceType(DeviceType type) => EventDeviceType == type;

        private Dictionary<int, T> ToValueDictionary<T>() where T : struct, System.Enum
        {
            // Members that share a value collapse into one entry, and the later one is kept.
            var values = System.Enum.GetValues(typeof(T)).Cast<T>();
            var result = new Dictionary<int, T>();

            foreach (var val in values)
                result[(int)(object)val] = val;

            return result;
        }
    }
}
