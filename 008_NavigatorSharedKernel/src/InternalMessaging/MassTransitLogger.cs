/*
 * Adapts Microsoft.Extensions.Logging calls to the shared kernel logger. It also acts as its own
 * factory: CreateLogger returns this instance for any category, and every scope is an empty
 * disposable.
 */
using Microsoft.Extensions.Logging;
using Navigator.SharedKernel.Enums;
using System;
using ISharedLogger = Navigator.SharedKernel.Interfaces.ILogger;

namespace Navigator.SharedKernel.InternalMessaging
{
    public class MassTransitLogger : ILogger
    {
        private readonly ISharedLogger _logger;

        public MassTransitLogger(ISharedLogger logger)
        {
            _logger = logger;
        }

        public void AddProvider(ILoggerProvider provider) { }

        public ILogger CreateLogger(string categoryName)
        {
            return this;
        }

        public void Dispose() { }

        public IDisposable BeginScope<TState>(TState state) { return new Disp(); }

        /// <summary>
        /// Every level counts as enabled, so all messages reach Log.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) { return true; }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Critical and Error map to ShowStopper, and every other level, Trace and Debug
            // included, is sent as Trivial with the formatter's message and the exception.
            LogErrorLevel level = LogErrorLevel.Trivial;
            if (logLevel == LogLevel.Critical || logLevel == LogLevel.Error) {
                level = LogErrorLevel.ShowStopper;
            }

            _logger.Log(formatter(state, exception), level, exception, null);
        }

        internal class Disp : IDisposable
        {
            public void Dispose() { }
        }

    }
}
