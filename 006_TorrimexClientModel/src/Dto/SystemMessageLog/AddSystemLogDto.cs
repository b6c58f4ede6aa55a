/*
 * Request to add a system log entry; its nullable message type goes through
 * TolerantStringEnumConverter during JSON conversion.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.SystemMessageLog
{
    public class AddSystemLogDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SystemMessageType? MessageType { get; set; }
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
