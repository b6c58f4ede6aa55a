/*
 * Holds a request outcome, either a success with its value or a failure with an optional
 * exception, created only through the two static factories.
 */
using System;

namespace Torrimex.Client.Extensions
{
    public class RequestResult<T>
    {
        public bool IsSuccess { get; private set; }
        public T ReturnValue { get; private set; }
        public Type ExceptionType => Exception?.GetType();
        public Exception Exception { get; private set; }

        RequestResult(T value, bool isSuccess, Exception exception = null)
        {
            ReturnValue = value;
            IsSuccess = isSuccess;
            Exception = exception;
        }

        public static RequestResult<T> Success(T value)
        {
            return new RequestResult<T>(value, true);
        }

        public static RequestResult<T> Error(Exception exception = null)
        {
            // Failures carry default(T), such as null or 0, so read ReturnValue only after
            // checking IsSuccess.
            return new RequestResult<T>(default, false, exception);
        }
    }
}
