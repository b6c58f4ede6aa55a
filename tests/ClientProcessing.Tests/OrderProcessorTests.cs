/*
 * Unit tests of the order processors and their helpers, run over orders built in memory with no
 * server. The Line and Order helpers build order detail objects whose lines the processors change
 * in place, so each test asserts straight on the line objects it made. Tags are SGTIN-96 numbers
 * made from one company prefix and a rising serial, so every call gives a new tag. The tests cover
 * tag-to-line matching, counting and taking back, snapshot filtering by order state, over-count
 * checks, consolidated line matching, and line keys and totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Extensions;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Snapshots;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Orders;
using Torrimex.Client.Processors.Encoding;
using Torrimex.Client.Processors.Orders;
using Xunit;

namespace ClientProcessing.Tests
{
    /// <summary>
    /// The rules the order processors rest on, over orders built in memory.
    /// </summary>
    public class OrderProcessorTests
    {
        private const string Prefix = "9312345";
        /// <summary>
        /// Shared by all the tests and raised before each use, so the first tag has serial 1001 and
        /// no two tags in a run repeat.
        /// </summary>
        private static long _serial = 1000;

        private static SnapshotTagDto Tag(string itemReference) => new SnapshotTagDto(SgtinGenerator.GenerateSgtin96PosTag(Prefix, itemReference, ++_serial));

        /// <summary>
        /// Every line gets a new id and the shared company prefix, with UssGtin encoding unless
        /// another is passed; a required count of zero makes a line that the tests treat as
        /// additional.
        /// </summary>
        private static ReadOrderSkuDto Line(string itemReference, double required, SkuEncodingType encoding = SkuEncodingType.UssGtin) => new ReadOrderSkuDto
        {
            Id = Guid.NewGuid(), CompanyPrefix = Prefix, ItemReference = itemReference, SkuEncodingType = encoding, RequiredCount = required,
        };

        /// <summary>
        /// Copies the given lines into the order's SKU list in the order they were passed.
        /// </summary>
        private static OrderDetailDto Order(OrderType type, OrderStateType state, params ReadOrderSkuDto[] lines)
        {
            var order = new OrderDetailDto { Id = Guid.NewGuid(), OrderType = type, OrderState = state };
            lines.ToList().ForEach(order.OrderSkuList.Add);
            return order;
        }

        /// <summary>
        /// A repeated read counts once; a tag leaving takes its count back; a tag matching an
        /// expected and an additional line goes to the expected one; an inner-pack tag counts as
        /// a fraction of its line.
        /// </summary>
        [Fact]
        public void AllocatorCountsEachTagOnceOnItsLine()
        {
            var expected = Line("000001", 2);
            // This line has the same item reference as the expected one but requires nothing, so a
            // shirt tag could match either of them.
            var additional = Line("000001", 0);
            var pack = Line("000009", 1);
            // Four inner units make up one unit of this line, and tags of the inner SKU 000002
            // match it through InnerSku.
            pack.InnerQuantity = 4;
            pack.InnerSku = new SkuDetailDto { Id = Guid.NewGuid(), CompanyPrefix = Prefix, ItemReference = "000002", SkuEncodingType = SkuEncodingType.UssGtin };
            var allocator = new OrderAllocator(Order(OrderType.Transfer, OrderStateType.Open, expected, additional, pack), OrderProcessorType.SkuOnly);
            var shirt = Tag("000001");

            var first = allocator.AddAddSnapshotTag(shirt);
            // Reading the same shirt tag again must not raise the count.
            allocator.AddAddSnapshotTag(shirt);
            allocator.AddAddSnapshotTag(Tag("000002"));

            Assert.Same(expected, first.SkuLineItem);
            Assert.Equal(first.Gtin, SgtinTagCoder.ToGtin(SgtinTagCoder.MerchandiseType.PosItem, Prefix, "000001"));
            Assert.Equal(1, expected.AllocatedCount);
            Assert.Equal(0, additional.AllocatedCount);
            // One inner tag is one of four inner units, so the pack line gains 1 / 4 = 0.25.
            Assert.Equal(0.25, pack.AllocatedCount);
            // Two distinct tags were added, the shirt once and the inner tag; the repeated read is
            // not a second add.
            Assert.Equal(2, allocator.GetAddTagsCount());

            // Removing the shirt takes back its count and its allocated item, and it counts as one
            // remove tag.
            allocator.AddRemoveSnapshotTag(shirt);
            Assert.Equal(0, expected.AllocatedCount);
            Assert.Empty(expected.AllocatedItems);
            Assert.Equal(1, allocator.GetRemoveTagsCount());
        }

        /// <summary>
        /// Custom-prefix SKUs match by the start of the tag number; item lines match by the whole
        /// tag number and only when the processor takes items; ItemOnly never looks at SKUs.
        /// </summary>
        [Fact]
        public void ReceiverMatchesCustomPrefixesAndItemLines()
        {
            // No item reference is set, so this line can only match through its custom prefix.
            var custom = Line(null, 3, SkuEncodingType.UssCustomer);
            custom.CustomPrefix = "CAFE";
            var order = Order(OrderType.Inbound, OrderStateType.Open, custom);
            order.OrderItemList.Add(new ReadOrderItemDto { Id = Guid.NewGuid(), TagNumber = "BEEF0001" });

            var mixed = new OrderReceiver(order, OrderProcessorType.Mixed);
            // CAFE0001 starts with the line's prefix CAFE, so it matches the line.
            Assert.Same(custom, mixed.AddAddSnapshotTag(new SnapshotTagDto("CAFE0001")).SkuLineItem);
            // BEEF0001 equals the item line's whole tag number, so the item line is marked
            // received.
            Assert.True(mixed.AddAddSnapshotTag(new SnapshotTagDto("BEEF0001")).ItemLineItem.IsReceived);
            Assert.Equal(1, custom.ReceivedCount);

            // The same order object is reused, so the item line keeps the IsReceived flag set by
            // the Mixed receiver above.
            var skuOnly = new OrderReceiver(order, OrderProcessorType.SkuOnly);
            // A SkuOnly receiver does not look at item lines, so the item tag goes unrecognised.
            Assert.False(skuOnly.AddAddSnapshotTag(new SnapshotTagDto("BEEF0001")).IsRecognised);

            var itemOnly = new OrderReceiver(order, OrderProcessorType.ItemOnly);
            // CAFE0002 would match the custom line by prefix, but ItemOnly never looks at SKUs, so
            // the tag is unrecognised and its Gtin is the empty string.
            var result = itemOnly.AddAddSnapshotTag(new SnapshotTagDto("CAFE0002"));
            Assert.False(result.IsRecognised);
            Assert.Equal(string.Empty, result.Gtin);
            // Removing the item tag clears the received flag set by the Mixed receiver earlier,
            // and the next assert checks this on the shared order.
            Assert.True(itemOnly.AddRemoveSnapshotTag(new SnapshotTagDto("BEEF0001")).IsRecognised);
            Assert.False(order.OrderItemList[0].IsReceived);
        }

        /// <summary>
        /// Tags the order already holds for its stage, and any tag while the order cannot be
        /// processed, stay out of the snapshot; receiving ignores the allocated tags.
        /// </summary>
        [Fact]
        public void SnapshotSkipsHeldTagsAndClosedOrders()
        {
            var line = Line("000001", 2);
            var held = Tag("000001");
            // The held tag is already in the line's allocated items and counted in its allocated
            // count.
            line.AllocatedItems.Add(new OrderSkuItemDto { TagNumber = held.TagNumber });
            line.AllocatedCount = 1;

            var allocating = new OrderAllocator(Order(OrderType.Transfer, OrderStateType.Allocating, line), OrderProcessorType.Mixed);
            // During allocation the held tag is recognised but goes to the existing tags rather
            // than the adds, and the count stays at one.
            Assert.True(allocating.AddTagToAddSnapshot(held, false).IsRecognised);
            Assert.Equal(1, line.AllocatedCount);
            Assert.Equal(0, allocating.GetAddTagsCount());
            Assert.Equal(1, allocating.GetExistingTagsCount());

            // The same line is reused for a dispatched order; receiving does not treat allocated
            // tags as held, so the tag is an add here.
            var receiving = new OrderReceiver(Order(OrderType.Transfer, OrderStateType.Dispatched, line), OrderProcessorType.Mixed);
            receiving.AddTagToAddSnapshot(held, false);
            Assert.Equal(1, receiving.GetAddTagsCount());
            Assert.Equal(0, receiving.GetExistingTagsCount());

            // A completed order cannot be processed, so even a matching tag is refused and nothing
            // is added.
            var closed = new OrderAllocator(Order(OrderType.Transfer, OrderStateType.Completed, Line("000001", 2)), OrderProcessorType.Mixed);
            Assert.False(closed.CanProcessOrder());
            Assert.False(closed.AddTagToAddSnapshot(Tag("000001"), false).IsRecognised);
            Assert.Equal(0, closed.GetAddTagsCount());
        }

        /// <summary>
        /// Over-count checks: Ignore and Warn never block; an enforcing action blocks a count over
        /// the required one (the line's action before the order's); inner-pack amounts count as
        /// fractions.
        /// </summary>
        [Fact]
        public void OverCountValidation()
        {
            var line = Line("000001", 2);
            // The line is at its required count for allocation and one short of it for receiving.
            line.AllocatedCount = 2;
            line.ReceivedCount = 1;
            var order = Order(OrderType.Transfer, OrderStateType.Open, line);
            // Exact is set on the order; the Line helper sets no action on the line, so the
            // order's action governs the checks below.
            order.OrderQtyConstraintAction = OrderQtyActionType.Exact;
            var processor = new OrderAllocator(order, OrderProcessorType.Mixed);
            var whole = new MatchedOrderSku(line, line.Id);

            // Allocating one more gives 2 + 1 = 3, over the required 2, so it is blocked.
            Assert.False(processor.CanAllocateAgainstSku(whole, 1));
            // The line itself, at 2 of 2, is not over its required count.
            Assert.True(processor.CanAllocateSkuLine(line));
            // Receiving 1 gives 1 + 1 = 2, which is allowed; receiving 2 gives 3, which is
            // blocked.
            Assert.True(processor.CanReceiveAgainstSku(whole, 1));
            Assert.False(processor.CanReceiveAgainstSku(whole, 2));

            line.InnerQuantity = 4;
            // Here the match id differs from the line's id, the form an inner-pack match takes;
            // with four inner units, an amount of 0.004 on a line that is already full still
            // passes.
            Assert.True(processor.CanAllocateAgainstSku(new MatchedOrderSku(line, Guid.NewGuid()), 0.004));

            // The line's own Warn action now takes precedence over the order's Exact, so neither
            // an allocation of 10 nor a received count of 5 against 2 is blocked.
            line.OrderQtyConstraintAction = OrderQtyActionType.Warn;
            line.ReceivedCount = 5;
            Assert.True(processor.CanAllocateAgainstSku(whole, 10));
            Assert.True(processor.CanReceiveSkuLine(line));
        }

        /// <summary>
        /// A consolidated line matches a tag by its own GTIN, its barcode or an additional
        /// barcode, then by its inner SKU, then by custom prefix.
        /// </summary>
        [Fact]
        public void ConsolidatedLinesMatchTags()
        {
            var tag = Tag("000001");
            // The tag's GTIN, used below as an additional barcode.
            var gtin = Sgtin.GetGtin(tag);
            var line = new ConsolidatedOrderSkuLine { Id = Guid.NewGuid(), SkuEncodingType = SkuEncodingType.Barcode, CompanyPrefix = Prefix, ItemReference = "000001" };
            // The line's own prefix and item reference match the tag, so the line's id comes back.
            Assert.Equal(line.Id, line.DoesTagMatchSku(tag));

            // With the item reference changed, the line no longer matches by its own GTIN, so only
            // the additional barcode can match.
            line.ItemReference = "000003";
            line.AdditionalBarcodes.Add(new SkuBarcodeDto { BarcodeNumber = gtin });
            Assert.Equal(line.Id, line.DoesTagMatchSku(tag));

            line.AdditionalBarcodes.Clear();
            line.InnerSku = new SkuDetailDto { Id = Guid.NewGuid(), CompanyPrefix = Prefix, ItemReference = "000001" };
            // An inner SKU match returns the inner SKU's id rather than the line's, so callers can
            // tell the two kinds of match apart.
            Assert.Equal(line.InnerSku.Id, line.DoesTagMatchSku(tag));

            var custom = new ConsolidatedOrderSkuLine { Id = Guid.NewGuid(), SkuEncodingType = SkuEncodingType.Custom, CustomPrefix = "CAFE" };
            Assert.Equal(custom.Id, custom.DoesTagMatchSku(new SnapshotTagDto("CAFE01")));
            // A Custom line matches by prefix alone, and the SGTIN tag gives no match, so the
            // result is null.
            Assert.Null(custom.DoesTagMatchSku(tag));
        }
    
        /// <summary>
        /// A line's consolidated key is its SKU and its property constraints whatever their order;
        /// the processed-item total counts the stage's items on SKU and item lines.
        /// </summary>
        [Fact]
        public void LineKeysAndTotals()
        {
            var colour = new OrderSkuExtendedPropertyDto { ExtendedPropertyId = Guid.NewGuid(), Operator = OrderSkuExtendedPropertyComparatorType.EqualTo, Value = "Blue" };
            var size = new OrderSkuExtendedPropertyDto { ExtendedPropertyId = Guid.NewGuid(), Operator = OrderSkuExtendedPropertyComparatorType.GreaterThan, Value = "10" };
            var line = Line("000001", 2);
            line.ExtendedProperties.Add(colour);
            line.ExtendedProperties.Add(size);
            var key = line.ConsolidatedOrderLineId();
            // Passing the two properties in the other order gives the same key.
            Assert.Equal(key, OrderProcessorExtensions.ConsolidatedOrderLineId(line.Id, new List<OrderSkuExtendedPropertyDto> { size, colour }));
            Assert.StartsWith(line.Id + "_", key);
            // With no property constraints, the key is the line id alone.
            Assert.Equal(line.Id.ToString(), OrderProcessorExtensions.ConsolidatedOrderLineId(line.Id, null));

            line.AllocatedItems.Add(new OrderSkuItemDto { TagNumber = "A" });
            var order = Order(OrderType.Transfer, OrderStateType.Open, line);
            // One order item line, flagged both allocated and received.
            order.OrderItemList.Add(new ReadOrderItemDto { IsAllocated = true, IsReceived = true });
            // Allocating counts the one allocated SKU item plus the allocated item line, 1 + 1 =
            // 2. Receiving counts only the received item line, since the SKU line has no received
            // items. CanDispatch counts none.
            Assert.Equal(2, order.GetTotalItems(OrderProcessStage.Allocating));
            Assert.Equal(1, order.GetTotalItems(OrderProcessStage.Receiving));
            Assert.Equal(0, order.GetTotalItems(OrderProcessStage.CanDispatch));
        }

        [Fact]
        public void ATagLeavingAnAdditionalLineIsTakenBack()
        {
            // A required count of zero makes this an additional line, and the test checks that a
            // tag can still be taken back from it.
            var allocated = Line("000005", 0);
            var allocator = new OrderAllocator(Order(OrderType.Transfer, OrderStateType.Open, allocated), OrderProcessorType.SkuOnly);
            var shirt = Tag("000005");
            allocator.AddAddSnapshotTag(shirt);
            Assert.Equal(1, allocated.AllocatedCount);
            // The remove result names the line the tag left.
            Assert.Same(allocated, allocator.AddRemoveSnapshotTag(shirt).SkuLineItem);
            Assert.Equal(0, allocated.AllocatedCount);
            Assert.Empty(allocated.AllocatedItems);

            var received = Line("000006", 0);
            var receiver = new OrderReceiver(Order(OrderType.Inbound, OrderStateType.Open, received), OrderProcessorType.SkuOnly);
            var coat = Tag("000006");
            receiver.AddAddSnapshotTag(coat);
            Assert.Equal(1, received.ReceivedCount);
            // The receiver takes back the received count and item in the same way.
            Assert.True(receiver.AddRemoveSnapshotTag(coat).IsRecognised);
            Assert.Equal(0, received.ReceivedCount);
            Assert.Empty(received.ReceivedItems);
        }
    }
}
