using System;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Messenger;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    /// <summary>
    /// The work after a label is printed. The scheduler stores each confirmed label and publishes
    /// it as a TagPrintedMessage; by the model's print type its item is created with that tag, or
    /// the tag is recorded on its order line (and, for order print-and-create, on the print
    /// batch's PrintedOrderItem). A handled tag is deleted from the store, a failed one goes to the
    /// dead-letter store. OrderItemProcessMessage creates a print batch's items and adds them to
    /// the order.
    /// </summary>
    public class PrintedTagService : IDisposable
    {
        private readonly ITagPrintedPersistedMessageService _printedTagStore;
        private readonly IItemCreatorService _itemCreatorService;
        private readonly IOrderProcessorService _orderProcessorService;
        private readonly IStateMachine<PrintedOrderItem> _printedOrderItems;
        private readonly ILogService _logService;
        private readonly object _printedOrderItemLock = new object();

        public PrintedTagService(
            ITagPrintedPersistedMessageService printedTagStore,
            IItemCreatorService itemCreatorService,
            IOrderProcessorService orderProcessorService,
            IStateMachine<PrintedOrderItem> printedOrderItems,
            ILogService logService)
        {
            _printedTagStore = printedTagStore;
            _itemCreatorService = itemCreatorService;
            _orderProcessorService = orderProcessorService;
            _printedOrderItems = printedOrderItems;
            _logService = logService;
        }

        /// <summary>
        /// Starts handling printed tags and order item batches, then handles the tags left in the
        /// store when the program last stopped. The in-progress orders must be loaded first.
        /// </summary>
        public async Task StartAsync()
        {
            this.Unregister();
            this.Register<TagPrintedMessage>(message => _ = HandleAsync((TagPrintedMessage)message));
            this.Register<OrderItemProcessMessage>(message => _ = ProcessOrderItemsAsync((OrderItemProcessMessage)message));
            foreach (var cachedTag in _printedTagStore.GetAllCachedPrintedTags())
            {
                await HandleAsync(cachedTag);
            }
        }

        /// <summary>
        /// Stops handling; tags printed meanwhile stay in the store until the next start.
        /// </summary>
        public void Stop()
        {
            this.Unregister();
        }

        public void Dispose()
        {
            Stop();
        }

        private Task HandleAsync(TagPrintedMessage message)
        {
            var cachedTag = _printedTagStore.GetAllCachedPrintedTags().FirstOrDefault(t =>
                t.TagNumber == message.TagNumber && t.BatchNumber == message.BatchNumber && t.Model?.Id == message.Model.Id);
            return HandleAsync(cachedTag ?? new CachedPrintedTag(message.Model, message.TagNumber));
        }

        /// <summary>
        /// The order records are written before the first wait, so a job that leaves its queue
        /// right after its last label finds them.
        /// </summary>
        private async Task HandleAsync(CachedPrintedTag cachedTag)
        {
            var model = cachedTag.Model;
            try
            {
                switch (model.PrintType)
                {
                    case PrintModelType.PrintSkuTagAndCreateItem:
                    case PrintModelType.FastTagAndCreate:
                        model.ExistingItemTag = cachedTag.TagNumber;
                        if (await _itemCreatorService.CreateSingleItemAsync(model) == null)
                        {
                            throw new InvalidOperationException($"No item created for tag {cachedTag.TagNumber}", _itemCreatorService.GetLastException());
                        }
                        break;
                    case PrintModelType.PrintOrderTag:
                        _orderProcessorService.RecordTagPrinted(model.OrderId.Value, SkuIdOf(model));
                        break;
                    case PrintModelType.PrintOrderTagAndCreateItem:
                        _orderProcessorService.RecordTagPrinted(model.OrderId.Value, SkuIdOf(model));
                        await AddToPrintedOrderItemAsync(model, cachedTag);
                        break;
                }
            }
            catch (Exception e)
            {
                _logService.LogMessage($"Printed tag {cachedTag.TagNumber} of {model.Name} could not be handled", ErrorLevel.Error, e);
                _printedTagStore.TryAddDeadLetterTag(new CachedPrintedTag(model, cachedTag.TagNumber));
            }

            _printedTagStore.TryDeleteCachedPrintedTag(cachedTag);
        }

        private Task AddToPrintedOrderItemAsync(PrintModel model, CachedPrintedTag cachedTag)
        {
            var skuId = SkuIdOf(model);
            Func<PrintedOrderItem, bool> isBatch = x => x.OrderId == model.OrderId.Value && x.SkuId == skuId && x.PrintBatchId == model.Id;
            lock (_printedOrderItemLock)
            {
                var printedOrderItem = _printedOrderItems.GetStateCollection().FirstOrDefault(isBatch)
                    ?? new PrintedOrderItem { Model = model, OrderId = model.OrderId.Value, SkuId = skuId, PrintBatchId = model.Id };
                printedOrderItem.TagNumbers.Add(new TagNumberBatch { TagNumber = cachedTag.TagNumber, BatchNumber = cachedTag.BatchNumber, PrintBatchId = model.Id });
                return _printedOrderItems.AddOrUpdateStateEntryAsync(isBatch, printedOrderItem);
            }
        }

        /// <summary>
        /// Creates the print batch's items, adds them to the order and removes the record; the
        /// record stays when either step fails.
        /// </summary>
        private async Task ProcessOrderItemsAsync(OrderItemProcessMessage message)
        {
            Func<PrintedOrderItem, bool> isBatch = x => x.OrderId == message.OrderId && x.SkuId == message.SkuId && x.PrintBatchId == message.PrintBatchId;
            var printedOrderItem = (await _printedOrderItems.GetStateCollectionAsync()).FirstOrDefault(isBatch);
            if (printedOrderItem == null)
            {
                return;
            }

            try
            {
                if (!await _itemCreatorService.BulkCreateItemsAsync(printedOrderItem.Model, printedOrderItem.TagNumbers))
                {
                    throw new InvalidOperationException("The print batch's items were not created");
                }

                if (await _orderProcessorService.AddItemsToOrder(message.OrderId, printedOrderItem.TagNumbers.Select(t => t.TagNumber).ToList()) == null)
                {
                    throw new InvalidOperationException("The print batch's items were not added to the order");
                }

                await _printedOrderItems.RemoveStateEntryAsync(isBatch);
            }
            catch (Exception e)
            {
                _logService.LogMessage($"Order items of print batch {message.PrintBatchId} could not be processed", ErrorLevel.Error, e);
            }
        }

        private static Guid SkuIdOf(PrintModel model)
        {
            return model.UseInnerSku ? model.SkuSummary.InnerSku.Id : model.SkuSummary.Id;
        }
    }
}
