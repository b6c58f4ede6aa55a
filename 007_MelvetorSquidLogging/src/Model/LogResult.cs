/*
 * Outcome of a wrapped call: the returned value, whether an exception was caught, and that
 * exception. The setters are private, so the values are fixed at construction.
 */
using System;
using Melvetor.Squid.Contract.Model;

namespace Melvetor.Squid.Logging.Model
{
    public class LogResult<T> : ILogResult<T>
    {
        public bool HadError { get; private set; }

        public T ReturnValue { get; private set; }

        /// <summary>
        /// Null when no exception was stored.
        /// </summary>
        public Type ExceptionType => Exception?.GetType();

        public Exception Exception { get; private set; }

        public LogResult(T value)
        {
            ReturnValue = value;
            HadError = false;
            Exception = null;
        }

        public LogResult(T value, bool hadError, Exception? exception = null)
        {
            ReturnValue = value;
            HadError = hadError;
            Exception = exception;
        }
    }
}
