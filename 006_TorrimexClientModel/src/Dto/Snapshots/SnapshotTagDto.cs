using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using Melvetor.Squid.Hardware.Contract.Model;
using System;

namespace Torrimex.Client.Model.Dto.Snapshots
{
    /// <inheritdoc />
    /// <summary>
    /// Stores a record of a tag and its details when included in a snapshot.
    /// </summary>
    public class SnapshotTagDto : IRfidTag
    {
        /// <summary>
        /// The tag's EPC.
        /// </summary>
        public string TagNumber { get; set; }
        /// <summary>
        /// Indicates which type of tag this used.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }
        /// <summary>
        /// The number of times a tag was read during a snapshot.
        /// </summary>
        public int ReadCount { get; set; }
        /// <summary>
        /// The average signal strength of all tag reads during a snapshot.
        /// </summary>
        public double Rssi { get; set; }

        /// <summary>
        /// The time of last tag read.
        /// </summary>
        public DateTimeOffset LastReadTime { get; set; }

        /// <summary>
        /// New tags default to passive RFID with a last-read time of now, in UTC.
        /// </summary>
        public SnapshotTagDto()
        {
            TagType = Enums.TagType.PassiveRfid;
            LastReadTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Shallow copy that keeps the runtime type, so an OrderSnapshotTagDto clones as an
        /// OrderSnapshotTagDto with the same OrderSkuId.
        /// </summary>
        public IRfidTag Clone()
        {
            return (IRfidTag) MemberwiseClone();
        }

        /// <inheritdoc />
        public SnapshotTagDto(string tagNumber) : this()
        {
            TagNumber = tagNumber;
        }

        /// <inheritdoc />
        public SnapshotTagDto(string tagNumber, TagType tagType) : this(tagNumber)
        {
            TagType = tagType;
        }

        public SnapshotTagDto(string tagNumber, int readCount, double averageRssi, TagType tagType = Enums.TagType.PassiveRfid) : this(tagNumber, tagType)
        {
            ReadCount = readCount;
            Rssi = averageRssi;
        }
        /// <summary>
        /// Identity is the tag number alone, compared ignoring case. Reads of one EPC with
        /// different counts, RSSI or subtype are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var ret = obj as SnapshotTagDto;
            return ret != null && string.Equals(ret.TagNumber, TagNumber, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Must stay in step with Equals: a case-insensitive hash of TagNumber, with null hashing
        /// to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return TagNumber == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(TagNumber);
        }
    }
}
