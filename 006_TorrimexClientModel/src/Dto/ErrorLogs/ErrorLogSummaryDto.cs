/*
 * Read view of a logged error: its level, message, exception type name and log time, and the
 * optional user and agent involved.
 */
using System;
using Melvetor.Squid.Contract.Enums;
using Torrimex.Client.Model.Conversion;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.ErrorLogs
{
	public class ErrorLogSummaryDto
	{
		public Guid Id { get; set; }
        
        /// <summary>
        /// Nullable here, though AddErrorLogDto always has a level; read through
        /// TolerantStringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
		public ErrorLevel? ErrorLevel { get; set; }

        public string Message { get; set; }

        public string ExceptionType { get; set; }

        public DateTimeOffset LoggedOn { get; set; }

        public Guid? UserId { get; set; }

        public string UserName { get; set; }

        public string UserEmail { get; set; }

        public Guid? AgentId { get; set; }

        public string AgentName { get; set; }

    }
}
