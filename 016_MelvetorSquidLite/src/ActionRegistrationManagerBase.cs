using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melvetor.Squid.Lite
{
    /// <summary>
    /// Keeps callbacks registered per registrant and message type, and delivers a sent message to
    /// every callback whose type the message is an instance of.
    /// </summary>
    public abstract class ActionRegistrationManagerBase<TBase> where TBase : class
    {
        private readonly List<Registration> _registrations = new List<Registration>();

        private class Registration
        {
            public object Registrant;
            public Type MessageType;
            public Action<TBase> Callback;
        }

        /// <summary>
        /// Registers a callback that receives each message of type T.
        /// </summary>
        public void Register<T>(object registrant, Action<T> callback) where T : TBase
        {
            Add(registrant, typeof(T), message => callback((T)message));
        }

        /// <summary>
        /// Registers a callback that runs on each message of type T.
        /// </summary>
        public void Register<T>(object registrant, Action callback) where T : TBase
        {
            Add(registrant, typeof(T), message => callback());
        }

        /// <summary>
        /// Removes every registration of the registrant.
        /// </summary>
        public void Unregister(object registrant)
        {
            lock (_registrations)
            {
                _registrations.RemoveAll(r => ReferenceEquals(r.Registrant, registrant));
            }
        }

        /// <summary>
        /// Removes the registrant's registrations for message type T.
        /// </summary>
        public void Unregister<T>(object registrant)
        {
            lock (_registrations)
            {
                _registrations.RemoveAll(r => ReferenceEquals(r.Registrant, registrant) && r.MessageType == typeof(T));
            }
        }

        /// <summary>
        /// Delivers the message on the caller's thread to every matching callback.
        /// </summary>
        public void Send<T>(T message) where T : TBase
        {
            List<Registration> targets;
            lock (_registrations)
            {
                targets = _registrations.Where(r => r.MessageType.IsInstanceOfType(message)).ToList();
            }

            foreach (var target in targets)
            {
                target.Callback(message);
            }
        }

        /// <summary>
        /// Delivers the message on a pool thread.
        /// </summary>
        public Task SendAsync<T>(T message) where T : TBase
        {
            return Task.Run(() => Send(message));
        }

        private void Add(object registrant, Type messageType, Action<TBase> callback)
        {
            lock (_registrations)
            {
                _registrations.Add(new Registration { Registrant = registrant, MessageType = messageType, Callback = callback });
            }
        }
    }
}
