/*
 * Identifies a device by id, name, serial number and template, with its device and connection
 * types serialized through TolerantStringEnumConverter. DeviceDetailDto builds on it.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class DeviceSummaryDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public DeviceType DeviceType { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public DeviceConnectionType ConnectionType { get; set; }

        public string SerialNumber { get; set; }

        public Guid TemplateId { get; set; }

        public string TemplateName { get; set; }
    }
}
