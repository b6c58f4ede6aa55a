/*
 * Turns RFID tag reads into order allocation by matching each tag against the order's SKU lines
 * and item lines and updating their allocation state. One method adds a tag and three methods
 * withdraw one, and each first calls the matching base handler. The processor type decides which
 * matching runs: Mixed and SkuOnly try SKU lines, and Mixed and ItemOnly try item lines. A SKU
 * match wins over an item match. SKU lines keep both a list of allocated tag numbers and an
 * AllocatedCount, and the two change together under one lock so concurrent tag events on the same
 * instance see them consistently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Contract.Processors;
using Torrimex.Client.Model.Dto.Orders;
using Melvetor.Squid.Hardware.Contract.Model;

namespace Torrimex.Client.Processors.Orders
{
    public class OrderAllocator : OrderProcessor
    {
        /// <summary>
        /// Guards the check-then-change of every SKU line's AllocatedItems and AllocatedCount, so
        /// two reads of the same tag cannot both pass the duplicate check.
        /// </summary>
        private readonly object _skuLock = new object();
        private readonly object _unknownTagLock = new object();

        public OrderAllocator(OrderDetailDto orderDetail, OrderProcessorType type) : base(orderDetail, type) { }

        /// <summary>
        /// Allocates a tag that has appeared. It tries expected SKU lines, then additional SKU
        /// lines, then item lines. The result is true when any line matched, including a tag that
        /// was already allocated, and false when nothing matched.
        /// </summary>
        public override IProcessTagResult AddAddSnapshotTag(IRfidTag tag)
        {
            // The base handler runs before any matching here, for every tag, matched or not.
            base.AddAddSnapshotTag(tag);
            
            // Stays empty for ItemOnly processors, because the GTIN is only looked up in the SKU
            // branch.
            var gtin = string.Empty;
            
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.SkuOnly)
            {
                //Check the expected sku list first
                gtin = GetGtin(tag);
                // Expected lines take priority, so a tag that fits both lists is only counted
                // against the expected line.
                var matchedSku = GetExpectedSkuLineItem(tag);

                if (matchedSku != null)
                {
                    lock (_skuLock)
                    {
                        //skip tag if it has already been read
                        if (!matchedSku.OrderSkuLine.AllocatedItems.Any(i => i?.TagNumber?.Contains(tag.TagNumber) ?? false))
                        {
                            // Duplicate detection uses string Contains, so an existing tag number
                            // that merely contains this tag's number also counts as already read
                            // and the tag is not added again.
                            matchedSku.OrderSkuLine.AllocatedItems.Add(new OrderSkuItemDto { TagNumber = tag.TagNumber });

                            // When the matched SKU id is the line's own id, one tag is one whole
                            // unit. Otherwise the tag counts as a fraction of the line, based on
                            // its InnerQuantity.
                            if (matchedSku.OrderSkuLine.Id == matchedSku.SkuId)
                            {
                                matchedSku.OrderSkuLine.AllocatedCount += 1;
                            }
                            else
                            {
                                // InnerQuantity is nullable, and .Value needs it set. With
                                // InnerQuantity 4, each tag adds 0.25, so four distinct tags raise
                                // the count by 1.0.
                                matchedSku.OrderSkuLine.AllocatedCount += (1d / matchedSku.OrderSkuLine.InnerQuantity).Value;
                            }
                        }
                    }
                    // Returned after the lock whether or not the tag was newly added, so a repeat
                    // read still reports the matched line.
                    return new ProcessTagResult(true, gtin, matchedSku.OrderSkuLine, null);
                }

                //Check the additional sku list
                var additionalMatchedSku = GetAdditionalSkuLineItem(tag);

                // Reached only when no expected line matched. The allocation is recorded the same
                // way, against the additional line.
                if (additionalMatchedSku != null)
                {
                    lock (_skuLock)
                    {
                        //skip tag if it has already been read
                        if (!additionalMatchedSku.OrderSkuLine.AllocatedItems.Any(i => i.TagNumber.Contains(tag.TagNumber)))
                        {
                            additionalMatchedSku.OrderSkuLine.AllocatedItems.Add(new OrderSkuItemDto { TagNumber = tag.TagNumber });

                            if (additionalMatchedSku.OrderSkuLine.Id == additionalMatchedSku.SkuId)
                            {
                                additionalMatchedSku.OrderSkuLine.AllocatedCount += 1;
                            }
                            else
                            {
                                additionalMatchedSku.OrderSkuLine.AllocatedCount += (1d / additionalMatchedSku.OrderSkuLine.InnerQuantity).Value;
                            }
                        }
                    }
                    return new ProcessTagResult(true, gtin, additionalMatchedSku.OrderSkuLine, null);
                }
            }
            
            // In Mixed mode this runs only when no SKU line matched the tag.
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.ItemOnly)
            {
                var item = GetItemLineItem(tag);

                if (item != null)
                {
                    // An item line is only flagged, with no count and no tag list, so allocating
                    // the same tag twice has no further effect.
                    item.IsAllocated = true;
                    return new ProcessTagResult(true, gtin, null, item);
                }
            }
            
            lock (_unknownTagLock) { }
            
            // Unmatched tags return false with the GTIN found, if any, and no line.
            return new ProcessTagResult(false, gtin, null, null);
        }

        /// <summary>
        /// Reverses an allocation. It removes the first allocated entry whose tag number contains
        /// this tag's number and reduces AllocatedCount by the same amount that was added.
        /// </summary>
        public override IProcessTagResult AddRemoveSnapshotTag(IRfidTag tag)
        {
            base.AddRemoveSnapshotTag(tag);
            var gtin = string.Empty;
            
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.SkuOnly)
            {
                gtin = GetGtin(tag);
                // Unlike the add path, expected and additional lines are tried in one lookup, and
                // the first non-null result is used.
                var matchedSku = GetExpectedSkuLineItem(tag) ?? GetAdditionalSkuLineItem(tag);

                if (matchedSku != null)
                {
                    lock (_skuLock)
                    {
                        // Matching uses the same Contains rule as the add path. When there is no
                        // match, nothing changes, but the result is still true with the line.
                        var match = matchedSku.OrderSkuLine.AllocatedItems.FirstOrDefault(i => i.TagNumber.Contains(tag.TagNumber));

                        if (match != null)
                        {
                            matchedSku.OrderSkuLine.AllocatedItems.Remove(match);

                            if (matchedSku.OrderSkuLine.Id == matchedSku.SkuId)
                            {
                                matchedSku.OrderSkuLine.AllocatedCount -= 1;
                            }
                            else
                            {
                                // Repeated fractional steps can leave a residue. For example, with
                                // InnerQuantity 3, subtracting 1/3 three times from 1.0 may give a
                                // tiny nonzero value, and any value within 0.001 of zero is set to
                                // exactly zero. Whole-unit lines need no clamp.
                                matchedSku.OrderSkuLine.AllocatedCount -= (1d / matchedSku.OrderSkuLine.InnerQuantity).Value;
                                
                                //avoid floating point rounding errors
                                if (Math.Abs(matchedSku.OrderSkuLine.AllocatedCount) <= 0.001)
                                {
                                    matchedSku.OrderSkuLine.AllocatedCount = 0;
                                }
                            }
                        }
                    }
                    // Returns the line even when the tag was not allocated, so callers cannot tell
                    // from this result alone whether the count changed.
                    return new ProcessTagResult(true, gtin, matchedSku.OrderSkuLine, null);
                }
            }
            
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.ItemOnly)
            {
                var item = GetItemLineItem(tag);

                if (item != null)
                {
                    // Clearing the flag is idempotent: the flag is set to false whether or not the
                    // item was allocated.
                    item.IsAllocated = false;
                    return new ProcessTagResult(true, gtin, null, item);
                }
            }
            
            return new ProcessTagResult(false, gtin, null, null);
        }
        
        /// <summary>
        /// Follows the same withdrawal steps as AddRemoveSnapshotTag, after calling its own base
        /// handler.
        /// </summary>
        public override IProcessTagResult RemoveAddSnapshotTag(IRfidTag tag)
        {
            // The base call differs per method, and the allocation changes that follow are
            // identical.
            base.RemoveAddSnapshotTag(tag);
            var gtin = string.Empty;
            
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.SkuOnly)
            {
                gtin = GetGtin(tag);
                var matchedSku = GetExpectedSkuLineItem(tag) ?? GetAdditionalSkuLineItem(tag);

                if (matchedSku != null)
                {
                    lock (_skuLock)
                    {
                        var match = matchedSku.OrderSkuLine.AllocatedItems.FirstOrDefault(i => i.TagNumber.Contains(tag.TagNumber));

                        if (match != null)
                        {
                            matchedSku.OrderSkuLine.AllocatedItems.Remove(match);

                            if (matchedSku.OrderSkuLine.Id == matchedSku.SkuId)
                            {
                                matchedSku.OrderSkuLine.AllocatedCount -= 1;
                            }
                            else
                            {
                                matchedSku.OrderSkuLine.AllocatedCount -= (1d / matchedSku.OrderSkuLine.InnerQuantity).Value;
                                
                                //avoid floating point rounding errors
                                if (Math.Abs(matchedSku.OrderSkuLine.AllocatedCount) <= 0.001)
                                {
                                    matchedSku.OrderSkuLine.AllocatedCount = 0;
                                }
                            }
                        }
                    }
                    return new ProcessTagResult(true, gtin, matchedSku.OrderSkuLine, null);
                }
            }
            
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.ItemOnly)
            {
                var item = GetItemLineItem(tag);

                if (item != null)
                {
                    item.IsAllocated = false;
                    return new ProcessTagResult(true, gtin, null, item);
                }
            }
            
            return new ProcessTagResult(false, gtin, null, null);
        }

        /// <summary>
        /// Also withdraws the tag's allocation exactly as the other withdrawal methods do, after
        /// the matching base handler.
        /// </summary>
        public override IProcessTagResult RemoveRemoveSnapshotTag(IRfidTag tag)
        {
            base.RemoveRemoveSnapshotTag(tag);
            var gtin = string.Empty;
            
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.SkuOnly)
            {
                gtin = GetGtin(tag);
                var matchedSku = GetExpectedSkuLineItem(tag) ?? GetAdditionalSkuLineItem(tag);

                if (matchedSku != null)
                {
                    lock (_skuLock)
                    {
                        var match = matchedSku.OrderSkuLine.AllocatedItems.FirstOrDefault(i => i.TagNumber.Contains(tag.TagNumber));

                        if (match != null)
                        {
                            matchedSku.OrderSkuLine.AllocatedItems.Remove(match);

                            if (matchedSku.OrderSkuLine.Id == matchedSku.SkuId)
                            {
                                matchedSku.OrderSkuLine.AllocatedCount -= 1;
                            }
                            else
                            {
                                matchedSku.OrderSkuLine.AllocatedCount -= (1d / matchedSku.OrderSkuLine.InnerQuantity).Value;
                                
                                //avoid floating point rounding errors
                                if (Math.Abs(matchedSku.OrderSkuLine.AllocatedCount) <= 0.001)
                                {
                                    matchedSku.OrderSkuLine.AllocatedCount = 0;
                                }
                            }
                        }
                    }
                    return new ProcessTagResult(true, gtin, matchedSku.OrderSkuLine, null);
                }
            }
            
            if (_processorType == OrderProcessorType.Mixed || _processorType == OrderProcessorType.ItemOnly)
            {
                var item = GetItemLineItem(tag);

                if (item != null)
                {
                    item.IsAllocated = false;
                    return new ProcessTagResult(true, gtin, null, item);
                }
            }
            
            return new ProcessTagResult(false, gtin, null, null);
        }
    }
}
