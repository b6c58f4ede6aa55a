/*
 * Extends the item detail with a last-seen time, paged state, movement, order and service
 * histories, and unpaged graph data for movements and tag reads.
 */
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.ServiceRecords;
using Torrimex.Client.Model.Dto.Tags;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Items
{
    public class ItemDashboardDto : ItemDetailDto
    {
        public DateTimeOffset? DateLastSeen { get; set; }

        public PageResult<ItemStateHistoryDto> StateHistory { get; set; }
        public PageResult<ItemPlaceMovementHistoryDto> MovementHistory { get; set; }
        public PageResult<ItemOrderSummaryDto> OrderHistory { get; set; }

        public PageResult<ItemServiceRecordSummaryDto> ServiceHistory { get; set; }

        public IList<ItemPlaceMovementHistoryDto> MovementHistoryGraphData { get; set; }

        public IList<TagScanHistoryDto> TagReadHistoryGraphData { get; set; }

        /// <summary>
        /// Only the four paged histories get empty PageResult instances; DateLastSeen and both
        /// graph data lists stay null until set.
        /// </summary>
        public ItemDashboardDto()
        {
            StateHistory = new PageResult<ItemStateHistoryDto>();
            MovementHistory = new PageResult<ItemPlaceMovementHistoryDto>();
            OrderHistory = new PageResult<ItemOrderSummaryDto>();
            ServiceHistory = new PageResult<ItemServiceRecordSummaryDto>();
        }
    }

}
