/*
 * Request and response shapes for finding the latest order of items given by id or tag number. The
 * response splits the inputs into unmatched ids, unmatched tags and matched orders with their
 * items. No list is initialised.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Client.Model.Orders
{
    public class GetLatestItemOrderDto
    {
        public List<Guid> ItemIds { get; set; }
        public List<string> TagNumbers { get; set; }
    }

    public class GetLatestItemOrderResponseDto
    {
        public List<Guid> UnMatchedItemIds { get; set; }
        public List<string> UnMatchedTagNumbers { get; set; }
        public List<MatchedItemOrderDto> LatestOrders { get; set; }
    }

    public class MatchedItemOrderDto
    {
        public List<ItemSummaryDto> Items { get; set; }
        public OrderSummaryDto Order { get; set; }

    }
}
