/*
 * Keeps an order's received quantities in step with RFID tags seen in snapshots, with one override
 * per snapshot event. AddAddSnapshotTag counts a tag in, and the three other overrides run
 * identical logic to count it out. Each call first runs the base handler. For SkuOnly or Mixed
 * processors it then looks the tag up in the expected SKU lines, then in the additional ones. For
 * ItemOnly or Mixed processors it falls back to the item lines. Results are written in place into
 * the line objects (ReceivedItems, ReceivedCount, IsReceived), and SKU line updates are guarded by
 * two lock objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Torrimex.Client.Contract.Processors;
using Torrimex.Client.Model.Dto.Orders;
using Melvetor.Squid.Hardware.Contract.Model;
using Torrimex.Client.Model.Dto.Skus;

namespace Torrimex.Client.Processors.Orders
{
    /// <summary>
    /// The processor type given to the base decides which branches run; when both are enabled, a
    /// SKU match always takes precedence over an item match.
    /// </summary>
    public class OrderReceiver : OrderProcessor
    {
        public OrderReceiver(OrderDetailDto orderDetail, OrderProcessorType type)
            : base(orderDetail, type)
        {
        }

        /// <summary>
        /// Serialises the check-then-add and check-then-remove on lines found by
        /// GetExpectedSkuLineItem, so two concurrent reads of the same tag cannot both pass the
        /// duplicate test and count it twice.
        /// </summary>
        private readonly object _expectedSkuLock = new object();
        /// <summary>
        /// Separate lock for lines found by GetAdditionalSkuLineItem, so expected and additional
        /// line updates are made under different locks and do not block each other.
        /// </summary>
        private readonly object _additionalSkuLock = new object();

        public override IProcessTagResult AddAddSnapshotTag(IRfidTag tag)
        {
            // The base handler runs before any lookup; its return value is ignored and this
            // override builds its own result.
            base.AddAddSnapshotTag(tag);
            
            // Stays empty unless a SKU branch runs, so an ItemOnly processor always reports an
            // empty GTIN.
            var gtin = string.Empty;

            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.SkuOnly)
            {

                // The GTIN is read before matching, so it is reported even when no line is found.
                gtin =  GetGtin(tag); 
                var skuReceiveResult = GetExpectedSkuLineItem(tag);
                if (skuReceiveResult != null)
                {

                    lock (_expectedSkuLock)
                    {
                        // Duplicate guard: the tag is counted only if no stored TagNumber contains
                        // it. Contains is a substring test, so a stored number that embeds the
                        // read one also blocks the add. A repeat read of an already counted tag
                        // leaves the count alone but still returns a recognised result.
                        if (skuReceiveResult.OrderSkuLine.ReceivedItems.All(i => !i.TagNumber.Contains(tag.TagNumber)))
                        {
                            skuReceiveResult.OrderSkuLine.ReceivedItems.Add(
                                new OrderSkuItemDto()
                                {
                                    TagNumber = tag.TagNumber
                                });

                            // When the line is the tag's own SKU, one tag is one unit. Otherwise
                            // each tag adds 1/InnerQuantity: with InnerQuantity 12, each tag adds
                            // about 0.0833 and twelve distinct tags bring the line to about 1.
                            if (skuReceiveResult.OrderSkuLine.Id == skuReceiveResult.SkuId)
                            {
                                skuReceiveResult.OrderSkuLine.ReceivedCount++;
                            }
                            else
                            {
                                var numerator = 1d;
                                double? denominator = skuReceiveResult.OrderSkuLine.InnerQuantity;
                                // Here InnerQuantity must have a value: when it is null, result is
                                // null and reading result.Value throws InvalidOperationException.
                                double? result = denominator.HasValue ? numerator / denominator.GetValueOrDefault() : (double?)null;
                                skuReceiveResult.OrderSkuLine.ReceivedCount += result.Value;
                            }
                        }
                    }

                    // Returned as recognised whether or not the duplicate guard let the count
                    // change, carrying the line that was updated.
                    return new ProcessTagResult(true, gtin, skuReceiveResult.OrderSkuLine);
                }

                // Additional lines are tried only when no expected line matched, so a tag that
                // fits both is always counted against the expected line.
                var skuReceiveResultAdd = GetAdditionalSkuLineItem(tag);
                if (skuReceiveResultAdd != null)
                {
                    lock (_additionalSkuLock)
                    {
                        // Same duplicate guard and unit-or-fraction counting as for expected
                        // lines, but under the additional-line lock.
                        if (skuReceiveResultAdd.OrderSkuLine.ReceivedItems.All(i => !i.TagNumber.Contains(tag.TagNumber)))
                        {
                            skuReceiveResultAdd.OrderSkuLine.ReceivedItems.Add(
                                new OrderSkuItemDto()
                                {
                                    TagNumber = tag.TagNumber
                                });

                            if (skuReceiveResultAdd.OrderSkuLine.Id == skuReceiveResultAdd.SkuId)
                            {
                                skuReceiveResultAdd.OrderSkuLine.ReceivedCount++;
                            }
                            else
                            {
                                var numerator = 1d;
                                double? denominator = skuReceiveResultAdd.OrderSkuLine.InnerQuantity;
                                double? result = denominator.HasValue ? numerator / denominator.GetValueOrDefault() : (double?)null;
                                skuReceiveResultAdd.OrderSkuLine.ReceivedCount += result.Value;
                            }
                        }
                    }

                    return new ProcessTagResult(true, gtin, skuReceiveResultAdd.OrderSkuLine);
                }
            }

            // Item lines are reached only when SKU matching is off or found no line for the tag.
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.ItemOnly)
            {
                var itemResult = GetItemLineItem(tag);

                if (itemResult != null)
                {
                    // Item lines keep a received flag rather than a count, so repeat reads just
                    // set it again.
                    itemResult.IsReceived = true;
                    return new ProcessTagResult(true, gtin, null, itemResult);
                }
            }

            // Unrecognised tag: no line was changed, but in Mixed or SkuOnly mode the GTIN may
            // still be filled.
            return new ProcessTagResult(false, gtin, null);
        }

        /// <summary>
        /// All <see cref="OrderSkuItemDto"/>s and <see cref="ReadOrderSkuDto"/>s are locked using the same object
        /// to prevent a quantity decrement from one firing on all active Sku Lines.
        /// </summary>
        /// <param name="tag">The RFID Tag that was just removed from the tunnel</param>
        /// <returns></returns>
        public override IProcessTagResult AddRemoveSnapshotTag(IRfidTag tag)
        {
            // The base handler runs first here too, and its result is discarded.
            base.AddRemoveSnapshotTag(tag);

            var gtin = string.Empty;

            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.SkuOnly)
            {
                gtin = GetGtin(tag);
                var skuReceiveResult = GetExpectedSkuLineItem(tag);
                // The lock is chosen before the fallback lookup. If no expected line matched, the
                // additional-line lock guards whatever GetAdditionalSkuLineItem returns, which is
                // the same lock used when that line was counted up.
                var skuLock = skuReceiveResult != null ? _expectedSkuLock : _additionalSkuLock;
                skuReceiveResult = skuReceiveResult ?? GetAdditionalSkuLineItem(tag);

                if (skuReceiveResult != null)
                {
                    lock (skuLock)
                    {
                        // Finds the stored entry with the same substring test used when adding. If
                        // the tag was never counted, nothing changes, yet the result below is
                        // still recognised.
                        var skuItemRemoveResult =
                            skuReceiveResult.OrderSkuLine.ReceivedItems.FirstOrDefault(
                                i => i.TagNumber.Contains(tag.TagNumber));

                        if (skuItemRemoveResult != null)
                        {
                            skuReceiveResult.OrderSkuLine.ReceivedItems.Remove(skuItemRemoveResult);

                            // Reverses the add exactly: minus one unit for the tag's own SKU line,
                            // otherwise minus 1/InnerQuantity.
                            if (skuReceiveResult.OrderSkuLine.Id == skuReceiveResult.SkuId)
                            {
                                skuReceiveResult.OrderSkuLine.ReceivedCount--;
                            }
                            else
                            {
                                var numerator = 1d;
                                double? denominator = skuReceiveResult.OrderSkuLine.InnerQuantity;
                                double? result = denominator.HasValue ? numerator / denominator.GetValueOrDefault() : (double?)null;
                                skuReceiveResult.OrderSkuLine.ReceivedCount -= result.Value;

                                // Fix Rounding Error
                                if (Math.Abs(skuReceiveResult.OrderSkuLine.ReceivedCount) <= 0.001)
                                {
                                    // Repeated fractional subtractions can leave a tiny residue,
                                    // for example after twelve adds and twelve removes of 1/12.
                                    // Math.Abs catches a small negative residue as well as a
                                    // positive one, and both are snapped to exactly 0.
                                    skuReceiveResult.OrderSkuLine.ReceivedCount = 0d;
                                }
                            }
                        }
                    }

                    return new ProcessTagResult(true, gtin, skuReceiveResult.OrderSkuLine);
                }
            }

            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.ItemOnly)
            {
                var itemResult = GetItemLineItem(tag);

                if (itemResult != null)
                {
                    // Removal clears the received flag on the matched item line.
                    itemResult.IsReceived = false;
                    return new ProcessTagResult(true, gtin, null, itemResult);
                }
            }

            return new ProcessTagResult(false, gtin, null);
        }
        
        /// <summary>
        /// Same effect as AddRemoveSnapshotTag: the tag is uncounted from its expected or additional
        /// SKU line, or the item is marked not received.
        /// </summary>
        public override IProcessTagResult RemoveAddSnapshotTag(IRfidTag tag)
        {
            // This is a removal path like AddRemoveSnapshotTag: the base handler runs, then the
            // tag is counted out.
            base.RemoveAddSnapshotTag(tag);

            var gtin = string.Empty;

            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.SkuOnly)
            {
                gtin = GetGtin(tag);
                var skuReceiveResult = GetExpectedSkuLineItem(tag);
                // As in AddRemoveSnapshotTag, the lock follows whichever lookup will supply the
                // line, so it matches the lock used when the tag was counted in.
                var skuLock = skuReceiveResult != null ? _expectedSkuLock : _additionalSkuLock;
                skuReceiveResult = skuReceiveResult ?? GetAdditionalSkuLineItem(tag);

                if (skuReceiveResult != null)
                {
                    lock (skuLock)
                    {
                        var skuItemRemoveResult =
                            skuReceiveResult.OrderSkuLine.ReceivedItems.FirstOrDefault(
                                i => i.TagNumber.Contains(tag.TagNumber));

                        if (skuItemRemoveResult != null)
                        {
                            skuReceiveResult.OrderSkuLine.ReceivedItems.Remove(skuItemRemoveResult);

                            // Own-SKU lines lose one unit; other lines lose 1/InnerQuantity, which
                            // again needs InnerQuantity to have a value.
                            if (skuReceiveResult.OrderSkuLine.Id == skuReceiveResult.SkuId)
                            {
                                skuReceiveResult.OrderSkuLine.ReceivedCount--;
                            }
                            else
                            {
                                var numerator = 1d;
                                double? denominator = skuReceiveResult.OrderSkuLine.InnerQuantity;
                                double? result = denominator.HasValue ? numerator / denominator.GetValueOrDefault() : (double?)null;
                                skuReceiveResult.OrderSkuLine.ReceivedCount -= result.Value;
                                // Fix Rounding Error
                                if (Math.Abs(skuReceiveResult.OrderSkuLine.ReceivedCount) <= 0.001)
                                {
                                    // Values within 0.001 of zero are snapped to exactly 0 after
                                    // the fractional subtraction.
                                    skuReceiveResult.OrderSkuLine.ReceivedCount = 0d;
                                }
                            }
                        }
                    }

                    // Recognised even if the tag had no stored entry and the count stayed
                    // unchanged.
                    return new ProcessTagResult(true, gtin, skuReceiveResult.OrderSkuLine);
                }
            }

            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.ItemOnly)
            {
                var itemResult = GetItemLineItem(tag);

                if (itemResult != null)
                {
                    itemResult.IsReceived = false;
                    return new ProcessTagResult(true, gtin, null, itemResult);
                }
            }

            // No SKU or item line matched, so no state changed.
            return new ProcessTagResult(false, gtin, null);
        }

        /// <summary>
        /// Same effect as AddRemoveSnapshotTag: the tag is uncounted from its expected or additional
        /// SKU line, or the item is marked not received.
        /// </summary>
        public override IProcessTagResult RemoveRemoveSnapshotTag(IRfidTag tag)
        {
            // A third removal path: the same steps as RemoveAddSnapshotTag after the base handler.
            base.RemoveRemoveSnapshotTag(tag);

            var gtin = string.Empty;

            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.SkuOnly)
            {
                gtin = GetGtin(tag);
                var skuReceiveResult = GetExpectedSkuLineItem(tag);
                // The lock is picked from the expected-line lookup before falling back to the
                // additional lines.
                var skuLock = skuReceiveResult != null ? _expectedSkuLock : _additionalSkuLock;
                skuReceiveResult = skuReceiveResult ?? GetAdditionalSkuLineItem(tag);

                if (skuReceiveResult != null)
                {
                    lock (skuLock)
                    {
                        var skuItemRemoveResult =
                            skuReceiveResult.OrderSkuLine.ReceivedItems.FirstOrDefault(
                                i => i.TagNumber.Contains(tag.TagNumber));

                        if (skuItemRemoveResult != null)
                        {
                            // The stored entry is removed before the count is adjusted, so a
                            // second removal of the same tag finds nothing and leaves the count
                            // alone.
                            skuReceiveResult.OrderSkuLine.ReceivedItems.Remove(skuItemRemoveResult);

                            if (skuReceiveResult.OrderSkuLine.Id == skuReceiveResult.SkuId)
                            {
                                skuReceiveResult.OrderSkuLine.ReceivedCount--;
                            }
                            else
                            {
                                var numerator = 1d;
                                double? denominator = skuReceiveResult.OrderSkuLine.InnerQuantity;
                                double? result = denominator.HasValue ? numerator / denominator.GetValueOrDefault() : (double?)null;
                                skuReceiveResult.OrderSkuLine.ReceivedCount -= result.Value;
                                // Fix Rounding Error
                                if (Math.Abs(skuReceiveResult.OrderSkuLine.ReceivedCount) <= 0.001)
                                {
                                    // Clears the residue left by repeated 1/InnerQuantity
                                    // subtractions when the count lands near zero.
                                    skuReceiveResult.OrderSkuLine.ReceivedCount = 0d;
                                }
                            }
                        }
                    }

                    return new ProcessTagResult(true, gtin, skuReceiveResult.OrderSkuLine);
                }
            }

            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.ItemOnly)
            {
                var itemResult = GetItemLineItem(tag);

                if (itemResult != null)
                {
                    // Clears the item's received flag; the GTIN stays empty when only item
                    // matching is enabled.
                    itemResult.IsReceived = false;
                    return new ProcessTagResult(true, gtin, null, itemResult);
                }
            }

            // Unrecognised: the caller gets false and no line.
            return new ProcessTagResult(false, gtin, null);
        }
    }
}
