/*
 * Runs the after-print work of PrintQueueService instances resolved from a PrintPipeline
 * container, with one StandInServer fixture shared by the class's tests. Each test builds a
 * pipeline, adds a Mock printer and a print model, starts the queues and queues a job. It then
 * reads back the printed labels through MockPrintedAsync, using a random marker so one test's
 * labels are never mistaken for another's. Items and order lines are checked through
 * PrintPipeline.EventuallyAsync, which repeats the check until it holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Services;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// The work after labels are printed, through the program's print queues, against the
    /// stand-in server: items created with the printed tags, tags counted and added to orders,
    /// and stored tags handled at start.
    /// </summary>
    public class AfterPrintTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer _server;

        public AfterPrintTests(StandInServer server)
        {
            _server = server;
        }

        /// <summary>
        /// Only exactly one matching item counts. Both no item and a duplicate item for the tag
        /// give false.
        /// </summary>
        private static async Task<bool> HasItemAsync(PrintPipeline pipeline, string tagNumber)
        {
            return (await pipeline.Container.Resolve<IItemRepo>().QueryItems($"$filter=TagNumber eq '{tagNumber}'")).Items.Count() == 1;
        }

        /// <summary>
        /// The order is found by its customer number in the query results, and First throws if none
        /// matches. It is then fetched by Id, which gives the OrderItemList that later assertions
        /// read.
        /// </summary>
        private static async Task<Torrimex.Client.Model.Dto.Orders.OrderDetailDto> OrderAsync(PrintPipeline pipeline, string number)
        {
            var orders = pipeline.Container.Resolve<IOrderRepo>();
            return await orders.GetOrderById((await orders.QueryOrders()).Items.First(o => o.CustomerOrderNumber == number).Id);
        }

        [Fact]
        public async Task SkuPrintAndCreateJobLeavesAnItemForEachPrintedTag()
        {
            using (var pipeline = await _server.PipelineAsync())
            {
                // The marker is 32 hex characters with no dashes. The template puts it in front of
                // each tag number so the tags can be cut out of the printed text.
                var marker = Guid.NewGuid().ToString("N");
                var printer = await pipeline.AddPrinterAsync(PrinterDriverType.Mock);
                var model = await pipeline.SkuModelAsync(PrintModelType.PrintSkuTagAndCreateItem, printer, pipeline.NativeTemplate(marker + " ~TagNumber~", "~TagNumber~"), 2);
                var queues = pipeline.Container.Resolve<PrintQueueService>();
                await queues.StartAsync();

                await queues.QueueAsync(pipeline.Jobs.Create(model));

                var tags = PrintQueueTests.TagsOf(await PrintPipeline.MockPrintedAsync(marker, 2), marker);
                // Two distinct tags across two labels show each label received its own tag number.
                Assert.Equal(2, tags.Distinct().Count());
                foreach (var tag in tags)
                {
                    Assert.True(await PrintPipeline.EventuallyAsync(() => HasItemAsync(pipeline, tag)), tag);
                }
            }
        }

        [Fact]
        public async Task OrderPrintAndCreateJobAddsItsCreatedItemsToTheOrder()
        {
            using (var pipeline = await _server.PipelineAsync())
            {
                var marker = Guid.NewGuid().ToString("N");
                var printer = await pipeline.AddPrinterAsync(PrinterDriverType.Mock);
                var order = await OrderAsync(pipeline, "PO-1001");
                var queues = pipeline.Container.Resolve<PrintQueueService>();
                await queues.StartAsync();
                // The order is handed to the order processor before the job is queued.
                pipeline.Container.Resolve<IOrderProcessorService>().AddOrderToProcessor(order);
                var model = await pipeline.SkuModelAsync(PrintModelType.PrintOrderTagAndCreateItem, printer, pipeline.NativeTemplate(marker + " ~TagNumber~", "~TagNumber~"), 2);
                model.OrderId = order.Id;

                await queues.QueueAsync(pipeline.Jobs.Create(model));

                var tags = PrintQueueTests.TagsOf(await PrintPipeline.MockPrintedAsync(marker, 2), marker);
                Assert.Equal(2, tags.Distinct().Count());
                // Contains is passed as a method group over the order's tag numbers, so every
                // printed tag must appear among the order's items.
                Assert.True(await PrintPipeline.EventuallyAsync(async () =>
                    tags.All((await OrderAsync(pipeline, "PO-1001")).OrderItemList.Select(i => i.TagNumber).Contains)));
                // No PrintedOrderItem is left in the pipeline's state store once the tags are on
                // the order.
                Assert.Empty(await pipeline.State<PrintedOrderItem>().GetStateCollectionAsync());
            }
        }

        [Fact]
        public async Task OrderPrintJobResumesItsTagCountAfterTheLabelsAlreadyPrinted()
        {
            using (var pipeline = await _server.PipelineAsync())
            {
                var marker = Guid.NewGuid().ToString("N");
                var printer = await pipeline.AddPrinterAsync(PrinterDriverType.Mock);
                var order = await OrderAsync(pipeline, "PO-1001");
                // Printed tags are counted on the lines of an order that awaits allocation.
                order.OrderState = OrderStateType.AwaitingAllocation;
                var queues = pipeline.Container.Resolve<PrintQueueService>();
                await queues.StartAsync();
                pipeline.Container.Resolve<IOrderProcessorService>().AddOrderToProcessor(order);
                var template = pipeline.NativeTemplate(marker + " ~TagCount~", "~TagCount~");

                // Two jobs on the same order print 2 and then 1 labels. The labels printed so far
                // are awaited after each job before the next one is queued.
                foreach (var quantity in new[] { 2, 1 })
                {
                    var model = await pipeline.SkuModelAsync(PrintModelType.PrintOrderTag, printer, template, quantity);
                    model.OrderId = order.Id;
                    await queues.QueueAsync(pipeline.Jobs.Create(model));
                    await PrintPipeline.MockPrintedAsync(marker, 2);
                }

                var labels = await PrintPipeline.MockPrintedAsync(marker, 3);
                // The character after the marker and its space is the count. The first job printed
                // 1 and 2, so the second must continue at 3 rather than start again at 1.
                Assert.Equal(new[] { "1", "2", "3" }, labels.Select(l => l.Substring(l.IndexOf(marker) + marker.Length + 1, 1)).OrderBy(c => c));
            }
        }

        [Fact]
        public async Task TagsLeftInTheStoreAreHandledAtStartAndOneThatFailsIsDeadLettered()
        {
            using (var pipeline = await _server.PipelineAsync())
            {
                // No printer is added. The model only accompanies the tags put straight into the
                // store.
                var model = await pipeline.SkuModelAsync(PrintModelType.PrintSkuTagAndCreateItem, "Mock", pipeline.NativeTemplate("~TagNumber~", "~TagNumber~"), 1);
                // The new tag is 24 uppercase hex characters, the same length as the reserved tags
                // checked in the export tests.
                var newTag = Guid.NewGuid().ToString("N").Substring(0, 24).ToUpperInvariant();
                // The stand-in's seeded item already carries this tag, so no item can be created with it.
                var takenTag = (await pipeline.Container.Resolve<IItemRepo>().QueryItems("$filter=AssetNumber eq 'A-0001'")).Items.Single().TagNumber;
                var store = pipeline.Container.Resolve<ITagPrintedPersistedMessageService>();
                // Both tags are stored before the queues start, so they wait to be handled at
                // startup.
                Assert.True(store.TryAddPrintedTag(model, newTag));
                Assert.True(store.TryAddPrintedTag(model, takenTag));

                // The assertions that follow do not poll, so they rely on StartAsync having
                // handled the stored tags before it returns.
                await pipeline.Container.Resolve<PrintQueueService>().StartAsync();

                Assert.True(await HasItemAsync(pipeline, newTag));
                // Neither tag is left in the store: one became an item and the other was moved
                // out.
                Assert.DoesNotContain(store.GetAllCachedPrintedTags(), t => t.TagNumber == newTag || t.TagNumber == takenTag);
                // The dead-letter database is opened directly from the printed-tag cache folder to
                // see where the failed tag went.
                var deadLetters = new SqLiteDbRepositoryService<CachedPrintedTag>(Path.Combine(pipeline.Container.Resolve<ILocalConfigService>().PrintedTagCacheFolderPath, "DeadLetterPrintedTags.db"));
                Assert.Contains(deadLetters.ToList(), t => t.TagNumber == takenTag);
            }
        }
    }
}
