/*
 * One queued log entry: message, level, optional exception, the UTC time it was created, and a
 * retry counter. ExceptionType and SerializedException are computed on each read and turn any
 * failure into a fallback value instead of throwing. StringEnumConverter writes ErrorLevel to JSON
 * by name rather than by number.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Utilities;

namespace Melvetor.Squid.Logging.Model
{
    public class LoggedErrorMessage
    {
        public DateTime UtcLogTime { get; set; }

        public Exception Exception { get; set; }

        public string Message { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ErrorLevel ErrorLevel { get; set; }

        /// <summary>
        /// CallbackOutputterBase increments this each time the callback refuses the entry; it is a
        /// public field, not a property.
        /// </summary>
        public int SendCount;

        public LoggedErrorMessage(string errorMessage, ErrorLevel errorLevel, Exception exception)
        {
            Message = errorMessage;
            ErrorLevel = errorLevel;
            Exception = exception;
            UtcLogTime = DateTime.UtcNow;
        }

        public Type ExceptionType
        {
            get
            {
                try
                {
                    return Exception?.GetType();
                }
                catch (Exception e)
                {
                    return typeof(object);
                }
            }
        }

        public string SerializedException
        {
            get
            {
                try
                {
                    return Exception != null
                        ? NewtonsoftSerialiser.Current.SerializeObject(Exception)
                        : null;
                }
                catch (Exception e)
                {
                    return "Exception Object Disposed";
                }
            }
        }
    }
}
