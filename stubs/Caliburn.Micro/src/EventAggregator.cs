// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>
    /// Marks a subscriber.
    /// </summary>
    public interface IHandle
    {
    }

    /// <summary>
    /// Handles messages of type TMessage (and of types derived from it).
    /// </summary>
    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    /// <summary>
    /// Passes published messages to the subscribers that handle their type.
    /// </summary>
    public interface IEventAggregator
    {
        bool HandlerExistsFor(Type messageType);

        void Subscribe(object subscriber);

        void Unsubscribe(object subscriber);

        void Publish(object message, Action<Action> marshal);
    }

    /// <summary>
    /// Keeps subscribers weakly, so a forgotten subscriber can still be collected.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<Handler> _handlers = new List<Handler>();

        public virtual bool HandlerExistsFor(Type messageType)
        {
            lock (_handlers)
            {
                return _handlers.Any(h => h.Handles(messageType) && !h.IsDead);
            }
        }

        /// <summary>
        /// Subscribes each IHandle&lt;T&gt; the subscriber implements; a second call does nothing.
        /// </summary>
        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }
            lock (_handlers)
            {
                if (_handlers.Any(h => h.Matches(subscriber)))
                {
                    return;
                }
                _handlers.Add(new Handler(subscriber));
            }
        }

        public virtual void Unsubscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }
            lock (_handlers)
            {
                _handlers.RemoveAll(h => h.Matches(subscriber));
            }
        }

        /// <summary>
        /// Runs, through marshal, every handler of the message's type; dead subscribers are dropped.
        /// </summary>
        public virtual void Publish(object message, Action<Action> marshal)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            Handler[] toNotify;
            lock (_handlers)
            {
                toNotify = _handlers.ToArray();
            }
            marshal(() =>
            {
                var messageType = message.GetType();
                var dead = toNotify.Where(h => !h.Handle(messageType, message)).ToList();
                if (dead.Any())
                {
                    lock (_handlers)
                    {
                        _handlers.RemoveAll(dead.Contains);
                    }
                }
            });
        }

        private class Handler
        {
            private readonly WeakReference _reference;
            private readonly Dictionary<Type, MethodInfo> _supportedHandlers = new Dictionary<Type, MethodInfo>();

            public Handler(object handler)
            {
                _reference = new WeakReference(handler);
                foreach (var @interface in handler.GetType().GetInterfaces()
                    .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IHandle<>)))
                {
                    var type = @interface.GetGenericArguments()[0];
                    _supportedHandlers[type] = @interface.GetMethod("Handle", new[] { type });
                }
            }

            public bool IsDead => _reference.Target == null;

            public bool Matches(object instance) => _reference.Target == instance;

            public bool Handles(Type messageType) => _supportedHandlers.Keys.Any(t => t.IsAssignableFrom(messageType));

            /// <summary>
            /// False when the subscriber is gone.
            /// </summary>
            public bool Handle(Type messageType, object message)
            {
                var target = _reference.Target;
                if (target == null)
                {
                    return false;
                }
                foreach (var pair in _supportedHandlers.Where(p => p.Key.IsAssignableFrom(messageType)))
                {
                    try
                    {
                        pair.Value.Invoke(target, new[] { message });
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        // The handler's own exception reaches the publisher, as a direct call would.
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
                return true;
            }
        }
    }

    /// <summary>
    /// The publish forms: on the current thread, the UI thread or a worker thread.
    /// </summary>
    public static class EventAggregatorExtensions
    {
        public static void PublishOnCurrentThread(this IEventAggregator eventAggregator, object message)
            => eventAggregator.Publish(message, action => action());

        public static void PublishOnBackgroundThread(this IEventAggregator eventAggregator, object message)
            => eventAggregator.Publish(message, action => Task.Factory.StartNew(action));

        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
            => eventAggregator.Publish(message, Execute.OnUIThread);

        public static void BeginPublishOnUIThread(this IEventAggregator eventAggregator, object message)
            => eventAggregator.Publish(message, Execute.BeginOnUIThread);

        /// <summary>
        /// Publishes on the UI thread; the task ends when every handler has run.
        /// </summary>
        public static Task PublishOnUIThreadAsync(this IEventAggregator eventAggregator, object message)
        {
            Task task = null;
            eventAggregator.Publish(message, action => task = action.OnUIThreadAsync());
            return task;
        }
    }
}
