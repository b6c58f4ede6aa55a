/*
 * Records one order transaction: the order summary, the user or agent behind it, a comment, time,
 * place and type, lists of records, sku deltas and unique item deltas, and an optional snapshot
 * with its id.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Snapshots;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class OrderTransactionHistoryDetailDto
    {
        public Guid Id { get; set; }
        public OrderSummaryDto Order { get; set; }
        public Guid? UserId { get; set; }
        public string UserFullName { get; set; }
        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }
        public string Comment { get; set; }
        public DateTimeOffset TransactionDateTime { get; set; }
        /// <summary>
        /// TransactionType goes through TolerantStringEnumConverter in JSON.
        /// </summary>
        [JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public OrderTransactionType TransactionType { get; set; }
        public Guid? TransactionPlaceId { get; set; }
        public string TransactionPlaceName { get; set; }
        /// <summary>
        /// The three lists are virtual and have no initializer here, so they stay null unless set.
        /// </summary>
        public virtual IList<OrderTransactionRecordDetailDto> TransactionRecords { get; set; }
        public virtual IList<OrderTransactionSkuDeltaDto> SkuDeltas { get; set; }
        public virtual IList<OrderTransactionUniqueItemDeltaDto> UniqueItemDeltas { get; set; }
        public Guid? SnapshotId { get; set; }
        public SnapshotHeaderDto Snapshot { get; set; }
    }
}
