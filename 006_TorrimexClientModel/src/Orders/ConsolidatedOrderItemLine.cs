/*
 * Item line of a consolidated order: an ItemDetailDto extended with allocation, receipt and ad hoc
 * flags, plus the order it belongs to. The main constructor first fills the inherited item fields
 * from a DTO and then sets the ad hoc state and the order.
 */
using System;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Orders
{
    public class ConsolidatedOrderItemLine : ItemDetailDto
    {
        public bool IsAllocated { get; set; }
        public bool IsReceived { get; set; }
        public bool IsAdded { get; set; } = false;
        public bool IsAdHoc { get; set; } = false;
        public Guid? AdHocOrderId { get; set; } = null;

        public OrderDetailDto OrderDetail { get; set; }

        public ConsolidatedOrderItemLine() { }

        public ConsolidatedOrderItemLine(OrderDetailDto orderDetailDto, ItemDetailDto itemDetailDto, bool isAdhoc = false, Guid? adHocOrderId = null): this()
        {
            this.CopyProperties(itemDetailDto);
            IsAdHoc = isAdhoc;
            AdHocOrderId = adHocOrderId;
            OrderDetail = orderDetailDto;
        }

        /// <summary>
        /// Sets only the id and leaves IsAdHoc as it is; ClearAdhocStatus below likewise leaves
        /// this id in place.
        /// </summary>
        public void SetAdhocOrderId(Guid adHocOrderId)
        {
            this.AdHocOrderId = adHocOrderId;
        }

        public void ClearAdhocStatus()
        {
            this.IsAdHoc = false;
        }
    }
}
