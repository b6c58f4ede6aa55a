/*
 * Builds an error log entry to send. Both constructors go through Init: one takes an exception and
 * describes it, and the other takes the type name and serialized form already prepared.
 */
using System;
using Melvetor.Squid.Contract.Enums;
using Newtonsoft.Json;
using Torrimex.Client.Model.Conversion;

namespace Torrimex.Client.Model.Dto.ErrorLogs
{
    public class AddErrorLogDto
    {
        public AddErrorLogDto(string errorMessage, ErrorLevel errorLevel, Exception exception = null)
        {
            // Uses the runtime type's short name, e.g. an InvalidOperationException gives
            // "InvalidOperationException". This is null when no exception is given.
            string exceptionType = exception?.GetType().Name;
            // Reference loops are ignored, so an exception whose object graph refers back to
            // itself is serialized instead of throwing.
            string serializedException = exception != null
				? JsonConvert.SerializeObject(exception, new JsonSerializerSettings {ReferenceLoopHandling = ReferenceLoopHandling.Ignore})
				: null;

			Init(errorMessage, exceptionType, serializedException, errorLevel);
		}

        public AddErrorLogDto(string errorMessage, string exceptionType, string serializedException, ErrorLevel errorLevel)
        {
	        Init(errorMessage, exceptionType, serializedException, errorLevel);

		}

		private void Init(string errorMessage, string exceptionType, string serializedException, ErrorLevel errorLevel)
		{
			Message = errorMessage;
			ExceptionType = exceptionType;
			SerializedException = serializedException;
			ErrorLevel = errorLevel;
		}

        public string ExceptionType { get; set; }

        public string SerializedException { get; set; }

        public string Message { get; set; }
        
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ErrorLevel ErrorLevel { get; set; }
    }
}
