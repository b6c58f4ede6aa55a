/*
 * Read model of one agent license: the license id, an optional agent id and name, the expiry date,
 * and agent type and status enums.
 */
using System;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Licenses
{
    public class ReadLicenseAgentDto
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Both enum properties go through TolerantStringEnumConverter in JSON.
        /// </summary>
        [JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public LicenseAgentType LicenseAgentType { get; set; }
        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }
        public DateTimeOffset ExpiryDate { get; set; }
        [JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public LicenseStatusType LicenseStatusType { get; set; }
    }
}
