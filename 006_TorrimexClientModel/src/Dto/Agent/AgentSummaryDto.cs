/*
 * Carries a summary of one agent: its identity and license details, login and heartbeat timing,
 * and status. Each enum property is read from and written to JSON through the tolerant string enum
 * converter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using System;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Agent
{
    public class AgentSummaryDto : EntityDtoBase
    { 
        public string HardwareKey { get; set; } 
  
        /// <summary>
        /// Nullable, so an absent value stays null instead of taking the enum's first member.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public LicenseAgentType? AgentType { get; set; }

        public string Name { get; set; }

        public DateTimeOffset? LicenseExpiryDate { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public LicenseStatusType? LicenseStatus { get; set; }

        public DateTimeOffset? DateLastLoggedIn { get; set; } 

        public DateTimeOffset? LastHeartBeatDateTime { get; set; }

        public int HeartBeatDuration { get; set; }

        public int HeartBeatMissedThreshold { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public AgentStatus? Status { get; set; }
    }
}
