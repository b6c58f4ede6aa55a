/*
 * Runs a transfer order end to end against the shared server. Real items are created with
 * generated SGTIN tags, and an OrderAllocator matches those tags to the order's SKU line. The
 * allocation is saved as a snapshot, and the order is allocated and dispatched. An OrderReceiver
 * built from the refetched order then matches the same tags for receiving. The Snapshot helper
 * turns the added tags of either processor into the snapshot the order repo takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Snapshots;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Processors.Encoding;
using Torrimex.Client.Processors.Orders;
using Xunit;

namespace ClientProcessing.Tests
{
    [Collection("server")]
    public class OrderProcessingTests
    {
        private const string CompanyPrefix = "9312345";
        /// <summary>
        /// A tag number used as a read that matches no SKU line of the order.
        /// </summary>
        private const string NotSgtin = "E28011606000020840A1B2C3";
        private static readonly Random _random = new Random();
        private readonly ServerFixture _fixture;

        public OrderProcessingTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Random serials keep tags from repeating across runs on the shared server; two calls with
        /// the same item reference give two tags of one SKU.
        /// </summary>
        private static string Tag(string itemReference) => SgtinGenerator.GenerateSgtin96PosTag(CompanyPrefix, itemReference, _random.Next(1, int.MaxValue));

        /// <summary>
        /// A transfer order for two blue shirts: the tags read are allocated against its SKU line
        /// and saved, the order is allocated and dispatched, then the same tags are received
        /// against the line. A tag of no SKU is reported at each step.
        /// </summary>
        [Fact]
        public async Task OrderTagsAreAllocatedAndReceivedAgainstSkuLines()
        {
            var orders = _fixture.Get<IOrderRepo>();
            // The seeded order PO-1001 only supplies the from and to places for the new order.
            var seeded = (await orders.QueryOrders(QueryBuilder<OrderSummaryDto>.NewQuery(o => o.CustomerOrderNumber, "PO-1001").Build())).First();
            var blue = (await _fixture.Get<ISkuRepo>().QuerySkus(QueryBuilder<SkuSummaryDto>.NewQuery(s => s.SkuNumber, "SKU-0001").Build())).First();
            var tags = new[] { Tag("000001"), Tag("000001") };
            foreach (var tag in tags)
            {
                // Each tag gets a real item of the blue SKU at the source place, so the tags read
                // below belong to items the server holds.
                await _fixture.Get<IItemRepo>().CreateItem(new AddItemDto { Name = "Shirt", SkuId = blue.Id, PlaceId = seeded.FromPlaceId.Value, Quantity = 1, ItemTagList = new List<WriteTagDto> { new WriteTagDto { TagNumber = tag } } });
            }

            // A fresh order number on each run keeps this order apart from any left on the server
            // by earlier runs; its one SKU line asks for two.
            var created = await orders.CreateOrder(new AddOrderDto { CustomerOrderNumber = "TR-" + Guid.NewGuid().ToString("N"), OrderType = OrderType.Transfer, FromPlaceId = seeded.FromPlaceId, ToPlaceId = seeded.ToPlaceId, OrderSkus = { new AddOrderSkuDto(blue.Id, 2) } });

            var allocator = new OrderAllocator(await orders.GetOrderById(created.Id), OrderProcessorType.Mixed);
            Assert.All(tags, t => Assert.True(allocator.AddAddSnapshotTag(new SnapshotTagDto(t)).IsRecognised));
            Assert.False(allocator.AddAddSnapshotTag(new SnapshotTagDto(NotSgtin)).IsRecognised);
            // The processor changes the order detail it was given, so the count is already two
            // before anything is saved.
            Assert.Equal(2, allocator.OrderDetail.OrderSkuList.Single().AllocatedCount);

            var allocated = await orders.AddSnapshotToOrder(Snapshot(allocator), true);
            Assert.Equal(2, allocated.OrderDto.OrderSkuList.Single().AllocatedCount);
            Assert.Single(allocated.OrderDto.OrderErrors);
            // Allocate and Dispatch must both run before receiving, and the receiver is then built
            // from the order as refetched, so it sees the dispatched state and the allocated tags.
            await orders.Allocate(new ProcessOrderDto(created.Id));
            await orders.Dispatch(new ProcessOrderDto(created.Id));

            var receiver = new OrderReceiver(await orders.GetOrderById(created.Id), OrderProcessorType.Mixed);
            Assert.All(tags, t => Assert.True(receiver.AddAddSnapshotTag(new SnapshotTagDto(t)).IsRecognised));
            Assert.False(receiver.AddAddSnapshotTag(new SnapshotTagDto(NotSgtin)).IsRecognised);
            Assert.Equal(2, receiver.OrderDetail.OrderSkuList.Single().ReceivedCount);

            var received = await orders.AddSnapshotToOrder(Snapshot(receiver), true);
            // Saving the received tags moves the order into the Receiving state.
            Assert.Equal(OrderStateType.Receiving, received.OrderDto.OrderState);
            Assert.Equal(2, received.OrderDto.OrderSkuList.Single().ReceivedCount);
        }

        private static AddOrderSnapshotDto Snapshot(OrderProcessor processor) => new AddOrderSnapshotDto
        {
            OrderId = processor.OrderDetail.Id,
            Tags = processor.GetAddTags().Select(t => new OrderSnapshotTagDto(t.TagNumber)).ToList(),
        };
    }
}
