/*
 * Read model of one module license: id, module type, expiry date, status and a license count.
 */
using System;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Licenses
{
    public class ReadLicenseModuleDto
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Both enum properties use TolerantStringEnumConverter for JSON.
        /// </summary>
        [JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public LicenseModuleType LicenseModuleType { get; set; }
        public DateTimeOffset ExpiryDate { get; set; }
        [JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public LicenseStatusType LicenseStatusType { get; set; }
        public int LicenseCount { get; set; }
    }
}
