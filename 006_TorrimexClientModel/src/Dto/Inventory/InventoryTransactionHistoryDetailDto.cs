/*
 * Inventory transaction history in two shapes. The summary holds the header fields of one
 * transaction. The detail repeats those fields and adds per-SKU count changes and an optional
 * snapshot, with InventoryTransactionSkuDeltaDto carrying one SKU's before and after counts. The
 * two header shapes are separate classes, so a field added to one must be added to the other by
 * hand.
 */
using Torrimex.Client.Model.Dto.Snapshots;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Inventory
{
    public class InventoryTransactionHistoryDetailDto
    {
        public Guid TransactionHistoryId { get; set; }
        public DateTimeOffset TransactionDateTime { get; set; }
        public string TransactionType { get; set; }
        public Guid InventoryId { get; set; }
        public string InventoryName { get; set; }
        /// <summary>
        /// Held as a plain string, not as the enum that SourceInventoryDto uses for its own
        /// InventoryType.
        /// </summary>
        public string InventoryType { get; set; }
        public Guid InventoryPlaceId { get; set; }
        public string InventoryPlaceName { get; set; }
        public Guid? InventorySkuGroupId { get; set; }
        public string InventorySkuGroupName { get; set; }
        /// <summary>
        /// UserId and AgentId are both nullable, and nothing here requires either one to be set.
        /// </summary>
        public Guid? UserId { get; set; }
        public string UserFullName { get; set; }
        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Not initialised, so it is null until it is assigned or deserialised.
        /// </summary>
        public IList<InventoryTransactionSkuDeltaDto> SkuDeltas { get; set; }
        public Guid? SnapshotId { get; set; }
        /// <summary>
        /// Nothing keeps Snapshot in step with SnapshotId; either can be set without the other.
        /// </summary>
        public SnapshotHeaderDto Snapshot { get; set; }
    }

    public class InventoryTransactionSkuDeltaDto
    {
        public Guid Id { get; set; }
        public Guid SkuId { get; set; }
        public string SkuNumber { get; set; }
        public double PreviousCount { get; set; }
        public double NewCount { get; set; }
        /// <summary>
        /// Stored as sent; nothing here computes it from, or checks it against, PreviousCount and
        /// NewCount.
        /// </summary>
        public double Delta { get; set; }
    }

    public class InventoryTransactionSummaryDto
    {
        public Guid TransactionHistoryId { get; set; }
        public DateTimeOffset TransactionDateTime { get; set; }
        public string TransactionType { get; set; }
        public Guid InventoryId { get; set; }
        public string InventoryName { get; set; }
        public string InventoryType { get; set; }
        public Guid InventoryPlaceId { get; set; }
        public string InventoryPlaceName { get; set; }
        public Guid? InventorySkuGroupId { get; set; }
        public string InventorySkuGroupName { get; set; }
        public Guid? UserId { get; set; }
        public string UserFullName { get; set; }
        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }
        public string Comment { get; set; }
    }
}
