/*
 * Lets any object register and unregister callbacks on MelvetorMessenger.Default, passing itself
 * as the registrant. The filtered overloads wrap filter and callback in one Action<T> closure, so
 * the messenger is handed a plain action and the filter runs on each delivered message.
 */
using System;
using Melvetor.Squid.Messaging.Messages;

namespace Melvetor.Squid.Messaging.Registration
{
    public static class MelvetorMessengerRegistrationExtensions
    {
        public static void Register<T>(this object registrant, Action<T> callback) where T : MelvetorMessage
        {
            MelvetorMessenger.Default.Register<T>(registrant, callback);
        }

        public static void Register<T>(this object registrant, Action callback) where T : MelvetorMessage
        {
            MelvetorMessenger.Default.Register<T>(registrant, callback);
        }

        public static void Register<T>(this object registrant, Func<T, bool> filter, Action<T> callback) where T : MelvetorMessage
        {
            // The filter is evaluated per message; when it returns false the callback is skipped,
            // and an exception from the filter also stops the callback.
            var action = new Action<T>(msg => 
            {
                if (filter.Invoke(msg))
                {
                    callback.Invoke(msg);
                }
            });

            MelvetorMessenger.Default.Register<T>(registrant, action);
        }

        public static void Register<T>(this object registrant, Func<T, bool> filter, Action callback) where T : MelvetorMessage
        {
            // Same wrapping, but the parameterless callback never sees the message; only the
            // filter does.
            var action = new Action<T>(msg =>
            {
                if (filter.Invoke(msg))
                {
                    callback.Invoke();
                }
            });

            MelvetorMessenger.Default.Register<T>(registrant, action);
        }

        public static void Unregister(this object registrant)
        {
            MelvetorMessenger.Default.Unregister(registrant);
        }

        /// <summary>
        /// T has no MelvetorMessage constraint here, unlike Register.
        /// </summary>
        public static void Unregister<T>(this object registrant)
        {
            MelvetorMessenger.Default.Unregister<T>(registrant);
        }
    }
}
