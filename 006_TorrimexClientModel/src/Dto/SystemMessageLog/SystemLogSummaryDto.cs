/*
 * Read view of a system log entry with its identifier, nullable message type, text, timestamp and
 * the logging user's full name; MessageType uses TolerantStringEnumConverter in JSON.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.SystemMessageLog
{
    public class SystemLogSummaryDto
    {
        public Guid Id { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SystemMessageType? MessageType { get; set; }
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; }
        public string LoggedByUserFullName { get; set; }

    }
}
