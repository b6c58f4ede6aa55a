/*
 * Snapshot tag that can also carry an order SKU id, with each constructor forwarding to the
 * matching SnapshotTagDto constructor. Inherited equality compares tag numbers only,
 * case-insensitively, so OrderSkuId is ignored.
 */
using Torrimex.Client.Model.Enums;
using System;

namespace Torrimex.Client.Model.Dto.Snapshots
{
    public class OrderSnapshotTagDto : SnapshotTagDto
    {
        public Guid? OrderSkuId { get; set; }

        public OrderSnapshotTagDto() : base() { }

        public OrderSnapshotTagDto(string tagNumber) : base(tagNumber) { }

        public OrderSnapshotTagDto(string tagNumber, TagType tagType) : base(tagNumber, tagType) {}

        public OrderSnapshotTagDto(string tagNumber, int readCount, double averageRssi, TagType tagType = Enums.TagType.PassiveRfid) : base(tagNumber, readCount, averageRssi, tagType) { }
    }
}
