/*
 * Payload for adding a snapshot, with tags of SnapshotTagDto or a subtype such as
 * OrderSnapshotTagDto. The constructor starts with no tags, Add as the type, and both times at the
 * current UTC time, leaving callers to overwrite them.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Snapshots
{
    public class AddSnapshotDto<T> where T : SnapshotTagDto
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SnapshotType SnapshotType { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SnapshotCaptured SnapshotCaptured { get; set; }        
        public IList<T> Tags { get; set; }

        public AddSnapshotDto()
        {
            Tags = new List<T>();
            StartTime = DateTime.UtcNow;
            EndTime = DateTime.UtcNow;
            SnapshotType = SnapshotType.Add;
        }
    }
}
