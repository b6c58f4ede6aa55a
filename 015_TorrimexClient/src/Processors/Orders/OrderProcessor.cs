using System.Linq;
using Torrimex.Client.Contract.Processors;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Orders;
using Melvetor.Squid.Hardware.Contract.Model;

namespace Torrimex.Client.Processors.Orders
{
    /// <summary>
    /// Tag processing shared by OrderAllocator and OrderReceiver. Each tag event first updates the
    /// add or remove snapshot here; the subclass then credits the matching order line. Sku lines
    /// with a required count are the expected lines; lines with none are additional ones.
    /// </summary>
    public abstract class OrderProcessor : OrderProcessorBase
    {
        protected readonly OrderProcessorType _processorType;

        protected OrderProcessor(OrderDetailDto orderDetail, OrderProcessorType type)
            : base(orderDetail, new OrderProcessorSettings { ProcessorType = type }, null, null, null, null)
        {
            _processorType = type;
        }

        /// <summary>
        /// True while the order's type and state allow allocating, dispatching or receiving.
        /// </summary>
        public override bool CanProcessOrder()
        {
            return OrderDetail.GetOrderStage() != OrderProcessStage.CannotProcess;
        }

        /// <summary>
        /// The tags the order already holds for its stage: received ones while it can be received,
        /// allocated ones otherwise.
        /// </summary>
        protected override void LoadExistingTags()
        {
            _existingTags.Clear();
            var receiving = OrderDetail.GetOrderStage() == OrderProcessStage.CanReceive;
            var skuTags = OrderDetail.OrderSkuList.SelectMany(s => receiving ? s.ReceivedItems : s.AllocatedItems).Select(i => i.TagNumber);
            var itemTags = OrderDetail.OrderItemList.Where(i => receiving ? i.IsReceived : i.IsAllocated).Select(i => i.TagNumber);
            _existingTags.AddRangeUnique(skuTags.Concat(itemTags).Where(t => t != null));
        }

        /// <summary>
        /// A tag entering: added to the add snapshot.
        /// </summary>
        public virtual IProcessTagResult AddAddSnapshotTag(IRfidTag tag)
        {
            InternalAddTagToAddSnapshot(tag, false);
            return new ProcessTagResult(false, string.Empty);
        }

        /// <summary>
        /// A tag leaving: added to the remove snapshot.
        /// </summary>
        public virtual IProcessTagResult AddRemoveSnapshotTag(IRfidTag tag)
        {
            InternalAddTagToRemoveSnapshot(tag);
            return new ProcessTagResult(false, string.Empty);
        }

        /// <summary>
        /// Takes a tag back out of the add snapshot.
        /// </summary>
        public virtual IProcessTagResult RemoveAddSnapshotTag(IRfidTag tag)
        {
            InternalRemoveTagFromAddSnapshot(tag);
            return new ProcessTagResult(false, string.Empty);
        }

        /// <summary>
        /// Takes a tag back out of the remove snapshot.
        /// </summary>
        public virtual IProcessTagResult RemoveRemoveSnapshotTag(IRfidTag tag)
        {
            InternalRemoveTagFromRemoveSnapshot(tag);
            return new ProcessTagResult(false, string.Empty);
        }

        /// <summary>
        /// Applies the whitelist or blacklist (unless forced), then processes the tag as
        /// AddAddSnapshotTag does; a blocked tag is not recognised and credits no line.
        /// </summary>
        public override IProcessTagResult AddTagToAddSnapshot(IRfidTag tag, bool forceIgnoreTagList, double amountToAdd = 1, MatchedOrderLine orderLine = null)
        {
            var snapshotResult = InternalAddTagToAddSnapshot(tag, forceIgnoreTagList);
            return snapshotResult < InternalOrderProcessTagResult.SnapshotSuccess
                ? new ProcessTagResult(false, GetGtin(tag))
                : AddAddSnapshotTag(tag);
        }

        public override IProcessTagResult RemoveTagFromAddSnapshot(IRfidTag tag)
        {
            return RemoveAddSnapshotTag(tag);
        }

        public override IProcessTagResult AddTagToRemoveSnapshot(IRfidTag tag)
        {
            return AddRemoveSnapshotTag(tag);
        }

        public override IProcessTagResult RemoveTagFromRemoveSnapshot(IRfidTag tag)
        {
            return RemoveRemoveSnapshotTag(tag);
        }

        /// <summary>
        /// The first sku line with a required count that the tag matches, or null.
        /// </summary>
        protected MatchedOrderSku GetExpectedSkuLineItem(IRfidTag tag)
        {
            return GetExpectedSkuLinesForTag(tag).FirstOrDefault(m => m.OrderSkuLine.RequiredCount > 0);
        }

        /// <summary>
        /// The first sku line without a required count that the tag matches, or null.
        /// </summary>
        protected MatchedOrderSku GetAdditionalSkuLineItem(IRfidTag tag)
        {
            return GetExpectedSkuLinesForTag(tag).FirstOrDefault(m => m.OrderSkuLine.RequiredCount <= 0);
        }
    }
}
