/*
 * One scan of a tag: its identifier and number, when it was scanned, the scan source type read
 * through TolerantStringEnumConverter, and an optional source identifier.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Tags
{
    public class TagScanHistoryDto
    {
        public Guid TagId { get; set; }
        public string TagNumber { get; set; }
        public DateTimeOffset ScannedOn { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SourceType ScanSource { get; set; }
        public Guid? SourceId { get; set; }
    }
}
