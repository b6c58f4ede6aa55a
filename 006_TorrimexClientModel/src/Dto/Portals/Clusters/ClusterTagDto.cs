using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Portals.Clusters
{
    /// <summary>
    /// One tag seen in a cluster of reads, with when and how strongly it was seen.
    /// </summary>
    public class ClusterTagDto
    {
        public string TagNumber { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }

        public DateTimeOffset FirstSeen { get; set; }
        public DateTimeOffset LastSeen { get; set; }
        public int ReadCount { get; set; }
        public double? Rssi { get; set; }
        public int? AntennaPort { get; set; }
    }
}
