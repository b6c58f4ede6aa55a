/*
 * Tracks orders being printed in an in-memory table keyed by order id, and mirrors that table into
 * a persisted state collection so LoadInprogressOrders can restore it. Tag additions, allocation,
 * receiving, dispatch and completion each call the order repository. The order detail the
 * repository returns is then passed through UpdateOrder, which refreshes the table, broadcasts an
 * OrderUpdatedMessage, and updates or removes the persisted entry. Each snapshot's place comes
 * from the order's from or to place, chosen by order state, with the printer place from settings
 * as the fallback. LockOrders and ReleaseLock expose the same lock that guards the printed-tag
 * count read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Snapshots;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Messenger;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using Navigator.SharedKernel.GlobalHelpers;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Lite.Threading;
using Melvetor.Squid.Contract.Enums;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class OrderProcessorService : IOrderProcessorService
    {
        #region Fields

        /// <summary>
        /// Cache of in-progress orders keyed by OrderDetail.Id. GetOrder reads from here, and every
        /// operation starts from the model found here rather than fetching the order from the
        /// repository.
        /// </summary>
        private ConcurrentDictionary<Guid, OrderPrintModel> _processingOrders = new ConcurrentDictionary<Guid, OrderPrintModel>();

        private readonly IOrderRepo _orderRepo;
        private readonly IStateMachine<TorrimexSetting> _torrimexSettingState;
        /// <summary>
        /// Persisted copy of the cache. An entry is added when an order is first added, updated on
        /// each change, and removed once the order is Complete or Void.
        /// </summary>
        private readonly IStateMachine<OrderPrintModel> _inProcessOrderStates;
        private readonly ILogService _logService;
        /// <summary>
        /// Printed-item records, matched by order, sku and print batch to decide whether work is
        /// still pending for a print job.
        /// </summary>
        private readonly IStateMachine<PrintedOrderItem> _printedOrderItemCollection;

        #endregion
        #region Constructor

        public OrderProcessorService(IOrderRepo orderRepo, IStateMachine<TorrimexSetting> torrimexSettingState, IStateMachine<OrderPrintModel> inProcessOrderStates, ILogService logService, IStateMachine<PrintedOrderItem> printedOrderItemCollection)
        {
            _orderRepo = orderRepo;
            _torrimexSettingState = torrimexSettingState;
            _inProcessOrderStates = inProcessOrderStates;
            _logService = logService;
            _printedOrderItemCollection = printedOrderItemCollection;
        }

        #endregion
        #region Interface Implementation

        /// <summary>
        /// Rebuilds the cache from persisted state. A cached entry with the same order id is
        /// replaced by the stored one.
        /// </summary>
        public async Task LoadInprogressOrders()
        {
            var orders = await _inProcessOrderStates.GetStateCollectionAsync();
            foreach (var order in orders)
            {
                _processingOrders.AddOrUpdate(order.OrderDetail.Id, order, (key, oldValue) => order);
            }
        }

        /// <summary>
        /// For an unseen id, creates a model, caches it and starts the persisted add without
        /// awaiting it. For a known id, merges the new detail into the cached instance and returns
        /// that same instance. TryAdd fails if another thread adds the id between the key check and
        /// the add, and then null is returned.
        /// </summary>
        public OrderPrintModel AddOrderToProcessor(OrderDetailDto order)
        {
            if (!_processingOrders.Keys.Contains(order.Id))
            {
                var model = new OrderPrintModel(order);
                if (!_processingOrders.TryAdd(order.Id, model))
                    model = null;
                else 
                    _inProcessOrderStates.AddOrUpdateStateEntryAsync((m => m.OrderDetail.Id == model.OrderDetail.Id), model);

                return model;
            }

            // The known-id path sends no update message and does not touch persisted state; only
            // UpdateOrderModel does those.
            var existing = GetOrder(order.Id);
            existing.Update(order);
            return _processingOrders.AddOrUpdate(order.Id, existing, (key, oldValue) => existing);
        }

        public OrderPrintModel GetOrder(Guid id)
        {
            return _processingOrders.TryGetValue(id, out var item) ? item : null;
        }

        /// <summary>
        /// Merges repository output into the cached model, then publishes and persists it. The
        /// order must already be cached, because the model is dereferenced directly.
        /// </summary>
        public OrderPrintModel UpdateOrder(OrderDetailDto order)
        {
            var model = GetOrder(order.Id);
            model.Update(order);

            UpdateOrderModel(model);

            return model;
        }

        /// <summary>
        /// Because this is async void, the caller gets the model back before persistence finishes.
        /// Persistence errors are logged with the customer order number and are not rethrown.
        /// </summary>
        private async void UpdateOrderModel(OrderPrintModel model)
        {
            _processingOrders.AddOrUpdate(model.OrderDetail.Id, model, (key, oldValue) => model);

            new OrderUpdatedMessage(model).Send();

            try
            {
                // Complete and Void orders are dropped from persisted state so a reload will not
                // restore them, but they stay in the in-memory cache.
                if (model.OrderDetail.OrderState == OrderStateType.Complete || model.OrderDetail.OrderState == OrderStateType.Void)
                {
                    await _inProcessOrderStates.RemoveStateEntryAsync(m => m.OrderDetail.Id == model.OrderDetail.Id);
                }
                else
                {
                    await _inProcessOrderStates.UpdateStateEntryAsync(m => m.OrderDetail.Id == model.OrderDetail.Id, model);
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"Saving state for Order '{model.OrderDetail.CustomerOrderNumber}' failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns null when the order is not cached, when its state is Transfering, InRepair,
        /// Complete or Void, or when the repository call fails. Otherwise it returns the refreshed
        /// model.
        /// </summary>
        public async Task<OrderPrintModel> AddItemToOrder(Guid orderId, string tagNo)
        {
            var orderModel = GetOrder(orderId);

            if (orderModel == null)
            {
                return null;
            }

            if (orderModel.OrderDetail.OrderState == OrderStateType.Transfering
                || orderModel.OrderDetail.OrderState == OrderStateType.InRepair
                || orderModel.OrderDetail.OrderState == OrderStateType.Complete
                || orderModel.OrderDetail.OrderState == OrderStateType.Void)
            {
                //order cant be updated here
                return null;
            }
            // GetAppPlace runs outside the try below, so its InvalidOperationException reaches the
            // caller as a faulted task instead of a null result.
            var placeId = await GetAppPlace(orderModel);

            // Each tag is sent as a single read: read count 1, current UTC time and a zero RSSI,
            // in a quantity-only snapshot.
            var order = new AddOrderSnapshotDto(orderId, placeId, new AddSnapshotDto<OrderSnapshotTagDto>()
            {
                SnapshotType = SnapshotType.QuantityOnly,
                Tags = new List<OrderSnapshotTagDto> { new OrderSnapshotTagDto { TagType = TagType.RFID, TagNumber = tagNo, ReadCount = 1, LastReadTime = DateTime.UtcNow, Rssi = default(double)} }
            });

            try
            {
                var result = await _orderRepo.AddSnapshotToOrder(order);
                _logService.LogMessage($"Item with tag '{tagNo}' Added to Order '{orderModel.OrderDetail.CustomerOrderNumber}'");
                // The order returned by the repository, not the local model, becomes the new
                // cached state.
                return UpdateOrder(result.OrderDto);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same state checks as AddItemToOrder, but sends the tags in several snapshot calls.
        /// </summary>
        public async Task<OrderPrintModel> AddItemsToOrder(Guid orderId, List<string> tagNos)
        {
            var orderModel = GetOrder(orderId);

            if (orderModel == null)
            {
                return null;
            }

            if (orderModel.OrderDetail.OrderState == OrderStateType.Transfering
                || orderModel.OrderDetail.OrderState == OrderStateType.InRepair
                || orderModel.OrderDetail.OrderState == OrderStateType.Complete
                || orderModel.OrderDetail.OrderState == OrderStateType.Void)
            {
                //order cant be updated here
                return null;
            }

            var placeId = await GetAppPlace(orderModel);
            
            try
            {
                // Each batch's result replaces the previous one. For example, 2500 tags give three
                // repository calls, and the model from the third is returned. If a later batch
                // throws, earlier batches are already applied to the repository and cache while
                // null is returned.
                OrderPrintModel retItem = null;
                var chunks = tagNos.ChunkBy(1000); //when tagNos has more than 1000 elems. Chunk the items into batches of 1000.
                foreach (List<string> tagNoBatch in chunks)
                {
                    var order = new AddOrderSnapshotDto(orderId, placeId, new AddSnapshotDto<OrderSnapshotTagDto>()
                    {
                        SnapshotType = SnapshotType.QuantityOnly,
                        Tags = tagNoBatch.Select(tagNo => new OrderSnapshotTagDto
                        {
                            TagType = TagType.RFID,
                            TagNumber = tagNo,
                            ReadCount = 1,
                            LastReadTime = DateTime.UtcNow,
                            Rssi = default(double)
                        }).ToList()
                    });
                    
                    var result = await _orderRepo.AddSnapshotToOrder(order);

                    retItem = UpdateOrder(result.OrderDto);

                    _logService.LogMessage($"Item with tags '{string.Join(",", tagNos)}' Added to Order '{orderModel.OrderDetail.CustomerOrderNumber}'");
                }
                return retItem;
                
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Only Allocating or Dispatching orders accept allocation.
        /// </summary>
        public async Task<OrderPrintModel> AllocateItemToOrder(Guid orderId, string tagNo)
        {
            var orderModel = GetOrder(orderId);

            if (orderModel == null)
            {
                return null;
            }

            if (orderModel.OrderDetail.OrderState != OrderStateType.Allocating && orderModel.OrderDetail.OrderState != OrderStateType.Dispatching)
            {
                //order cant be updated here
                return null;
            }

            var placeId = await GetAppPlace(orderModel);

            var order = new AddOrderSnapshotDto(orderId, placeId, new AddSnapshotDto<OrderSnapshotTagDto>()
            {
                SnapshotType = SnapshotType.QuantityOnly,
                Tags = new List<OrderSnapshotTagDto> { new OrderSnapshotTagDto { TagType = TagType.RFID, TagNumber = tagNo, ReadCount = 1, LastReadTime = DateTime.UtcNow, Rssi = default(double) } }
            });

            try
            {
                // The snapshot is sent with the repository's extra flag set to true, unlike the
                // plain add methods.
                var result = await _orderRepo.AddSnapshotToOrder(order, true);
                return UpdateOrder(result.OrderDto);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Accepts orders in Allocating, Receiving or PartialReceiving. It refreshes the cache like
        /// the other methods but returns the repository's OrderDetailDto rather than the cached
        /// model.
        /// </summary>
        public async Task<OrderDetailDto> ReceiveItemForOrder(Guid orderId, string tagNo)
        {
            var orderModel = GetOrder(orderId);

            if (orderModel == null)
            {
                return null;
            }

            if (orderModel.OrderDetail.OrderState != OrderStateType.Allocating && orderModel.OrderDetail.OrderState != OrderStateType.Receiving && orderModel.OrderDetail.OrderState != OrderStateType.PartialReceiving)
            {
                //order cant be updated here
                return null;
            }

            var placeId = await GetAppPlace(orderModel);

            var order = new AddOrderSnapshotDto(orderId, placeId, new AddSnapshotDto<OrderSnapshotTagDto>()
            {
                SnapshotType = SnapshotType.QuantityOnly,
                Tags = new List<OrderSnapshotTagDto> { new OrderSnapshotTagDto { TagType = TagType.RFID, TagNumber = tagNo, ReadCount = 1, LastReadTime = DateTime.UtcNow, Rssi = default(double) } }
            });

            try
            {
                var result = await _orderRepo.AddSnapshotToOrder(order, true);

                var item = UpdateOrder(result.OrderDto);
                return result.OrderDto;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Works in two steps. Unless the order is already Transfering, it is allocated first, and
        /// it is then dispatched only if it is Transfering afterwards. Example: an Allocating order
        /// is allocated, comes back Transfering, is dispatched, and the dispatched model is
        /// returned. If allocation fails or leaves another state, null is returned without
        /// dispatching. The order must already be cached.
        /// </summary>
        public async Task<OrderPrintModel> DispatchOrder(Guid id)
        {
            OrderPrintModel result = GetOrder(id);

            if (result.OrderDetail.OrderState != OrderStateType.Transfering)
            {
                //order should be created
                try
                {
                    var transResult = await _orderRepo.Allocate(new ProcessOrderDto(id));
                    result = UpdateOrder(transResult.OrderDto);
                }
                catch (Exception ex)
                {
                    result = null;
                }
            }

            if (result != null && result.OrderDetail.OrderState == OrderStateType.Transfering)
            {
                try
                {
                    var transResult = await _orderRepo.Dispatch(new ProcessOrderDto(id));
                    result = UpdateOrder(transResult.OrderDto);
                }
                catch (Exception ex)
                {
                    result = null;
                }
            }
            else
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Mirrors DispatchOrder for the inbound side. Unless the order is already InRepair, it is
        /// received first, and it is completed only if it is InRepair afterwards. Completion
        /// removes the order from persisted state through UpdateOrderModel.
        /// </summary>
        public async Task<OrderPrintModel> CompleteOrder(Guid id)
        {
            OrderPrintModel result = GetOrder(id);

            if (result.OrderDetail.OrderState != OrderStateType.InRepair)
            {
                //order should be created
                try
                {
                    var transResult = await _orderRepo.Receive(new ProcessOrderDto(id));
                    result = UpdateOrder(transResult.OrderDto);
                }
                catch (Exception ex)
                {
                    result = null;
                }
            }

            if (result != null && result.OrderDetail.OrderState == OrderStateType.InRepair)
            {
                try
                {
                    var transResult = await _orderRepo.Complete(new ProcessOrderDto(id));
                    result = UpdateOrder(transResult.OrderDto);
                }
                catch (Exception ex)
                {
                    result = null;
                }
            }
            else
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// The order must already be cached. The whole order model is republished and re-persisted
        /// after each printed tag.
        /// </summary>
        public void RecordTagPrinted(Guid orderId, Guid skuId)
        {
            OrderPrintModel result = GetOrder(orderId);

            //Increase the count, as a tag has been printed for this sku against this order
            result.RecordTagPrinted(skuId);

            UpdateOrderModel(result);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Resolves where a snapshot is recorded. Allocating, Dispatching and Transfering orders
        /// use FromPlaceId, and PartialReceiving, Receiving and InRepair orders use ToPlaceId.
        /// Other states, or a missing place id, fall back to the printer place from settings.
        /// Example: a Receiving order with no ToPlaceId uses the configured PrinterPlaceId.
        /// </summary>
        private async Task<Guid> GetAppPlace(OrderPrintModel orderModel)
        {
            Guid placeId = Guid.Empty;
            switch (orderModel.OrderDetail.OrderState)
            {
                case OrderStateType.Allocating:
                case OrderStateType.Dispatching:
                case OrderStateType.Transfering:
                    placeId = orderModel.OrderDetail.FromPlaceId ?? placeId;
                    break;
                case OrderStateType.PartialReceiving:
                case OrderStateType.Receiving:
                case OrderStateType.InRepair:
                    placeId = orderModel.OrderDetail.ToPlaceId ?? placeId;
                    break;
                default:
                    break;
            }

            if (placeId == Guid.Empty)
            {
                var setting = await _torrimexSettingState.GetStateCollectionAsync();
                // Only the first settings entry is consulted. A missing collection, an empty
                // collection, or no configured printer place throws.
                if (setting == null || !setting.Any() || setting[0].PrinterPlaceId.Equals(Guid.Empty))
                {
                    throw new InvalidOperationException("PlaceId not configured in Torrimex Settings");
                }

                placeId = setting[0].PrinterPlaceId;
            }

            return placeId;
        }

        /// <summary>
        /// Reads under _orderLock so the count is taken while the lock is held. An order that is
        /// not cached yields 0 rather than an error.
        /// </summary>
        public int GetOrderLineTagPrintedCount(Guid orderId, Guid skuId)
        {
            _orderLock.Wait();
            try
            {
                var orderModel = GetOrder(orderId);
                if (orderModel == null)
                {
                    return 0;
                }

                var result = orderModel.GetPrintedTagCount(skuId);
                return (int)result;
            }
            catch (Exception ex)
            {
                // Exceptions are passed on to the caller after the lock is released in finally.
                throw ex;
            }
            finally
            {
                _orderLock.Release();
            }
        }
        
        /// <summary>
        /// Returns the whole printed-item collection without filtering by order or batch.
        /// </summary>
        public async Task<IList<PrintedOrderItem>> GetAllPendingOrderItemsToProcess()
        {
            var items = await _printedOrderItemCollection.GetStateCollectionAsync();
            return items;
        }

        /// <summary>
        /// Only PrintOrderTagAndCreateItem jobs can have pending items, so every other print type
        /// returns false without reading state.
        /// </summary>
        public async Task<bool> HasPendingOrderItemsToProcess(PrintModel printModel)
        {
            if (printModel.PrintType != PrintModelType.PrintOrderTagAndCreateItem)
            {
                return false;
            }

            // The sku is the inner sku's id when the job prints inner-sku tags. This id must match
            // the SkuId stored on the printed item.
            var skuId = printModel.UseInnerSku ? printModel.SkuSummary.InnerSku.Id : printModel.SkuSummary.Id;

            var items = await _printedOrderItemCollection.GetStateCollectionAsync();
            // A match needs the order, the sku and the print batch, which is the print model's Id,
            // to all agree.
            var model = items.FirstOrDefault(x => x.OrderId == printModel.OrderId.Value && x.SkuId == skuId && x.PrintBatchId == printModel.Id);
            if (model == null)
            {
                return false;
            }

            return true;
        }

#endregion

#region ILockable implementation

        /// <summary>
        /// Shared by LockOrders, ReleaseLock and GetOrderLineTagPrintedCount. The other methods
        /// here do not take it.
        /// </summary>
        private readonly ThreadLocker _orderLock = new ThreadLocker();

        /// <summary>
        /// Callers pair this with ReleaseLock around work that must not overlap the printed-count
        /// read.
        /// </summary>
        public void LockOrders()
        {
            _orderLock.Wait();
        }

        public void ReleaseLock()
        {
            _orderLock.ReleaseLock();
        }
#endregion
    }
}
