/*
 * Holds one order's RFID scan state and the checks that decide whether a tag may join the order's
 * add or remove snapshot. The abstract public snapshot methods are left to derived classes, while
 * the protected Internal* helpers return an internal result that MapToOrderProcessTagResult turns
 * into the public enum. Both snapshots are concurrent dictionaries keyed by tag number, and the
 * existing-tag set is filled through LoadExistingTags in the constructor and again in
 * RefreshOrder. Tags are matched to order lines by GTIN first and by custom prefix second. The
 * quantity checks compare counts with each line's required count under the constraint action that
 * applies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Contract.Processors;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Snapshots;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Orders;
using Torrimex.Client.Processors.Encoding;
using Melvetor.Squid.Hardware.Contract.Model;
using Melvetor.Squid.Lite.Collections;

namespace Torrimex.Client.Processors.Orders
{
    public abstract class OrderProcessorBase
    {

        /// <summary>
        /// Non-negative values mean the tag was taken or was already present; negative values mean
        /// it was rejected.
        /// </summary>
        protected internal enum InternalOrderProcessTagResult
        {
            AlreadyInOrder = 2,
            AlreadyInSnapshot = 1,
            SnapshotSuccess = 0,
            Blocked_NotInWhitelist = -1,
            Blocked_InBlacklist = -2,
            Blocked_OrderQtyConstraint = -3,
            IncorrectOrderState = -4
        }


        #region Private Fields
        /// <summary>
        /// Tags already recorded against the order; a tag found here is refused by
        /// InternalAddTagToAddSnapshot as AlreadyInOrder.
        /// </summary>
        protected ConcurrentSet<string> _existingTags = new ConcurrentSet<string>();
        protected OrderProcessorSettings _settings;

        /// <summary>
        /// Keyed by TagNumber, so each tag has at most one entry per snapshot; both dictionaries
        /// are emptied by RefreshOrder.
        /// </summary>
        private readonly ConcurrentDictionary<string, SnapshotTagDto> _snapshotAddTags;
        private readonly ConcurrentDictionary<string, SnapshotTagDto> _snapshotRemoveTags;

        /// <summary>
        /// Entries are stored lower-cased; SetWhitelist and SetBlacklist each null the other list,
        /// so at most one of them is active.
        /// </summary>
        protected ConcurrentBag<string> _whitelistTags;
        protected ConcurrentBag<string> _blacklistTags;
        #endregion

        /// <summary>
        /// LoadExistingTags is called from this base constructor through virtual dispatch, so the
        /// derived override runs before the derived constructor's own body.
        /// </summary>
        protected OrderProcessorBase(OrderDetailDto orderDetail, OrderProcessorSettings settings, List<string> whitelist, List<string> blacklist, List<SnapshotTagDto> addTags, List<SnapshotTagDto> removeTags)
        {
            _settings = settings;
            OrderDetail = orderDetail;

            _snapshotAddTags = new ConcurrentDictionary<string, SnapshotTagDto>();
            _snapshotRemoveTags = new ConcurrentDictionary<string, SnapshotTagDto>();

            if (addTags != null)
            {
                // TryAdd keeps the first DTO for a tag number, so later duplicates in the incoming
                // list are dropped silently.
                addTags.ForEach(x => _snapshotAddTags.TryAdd(x.TagNumber, x));
            }

            if (removeTags != null)
            {
                removeTags.ForEach(x => _snapshotRemoveTags.TryAdd(x.TagNumber, x));
            }

            LoadExistingTags();
            // A non-null whitelist wins and the blacklist argument is ignored; when both are null,
            // neither list exists and every tag passes both list checks.
            SetWhitelist(whitelist);

            //only set blacklist if whitelist is null
            if (whitelist == null)
            {
                SetBlacklist(blacklist);
            }
        }

        /// <summary>
        /// Swaps in the new order and drops both snapshots, then reloads existing tags; the
        /// whitelist and blacklist stay as they were.
        /// </summary>
        public void RefreshOrder(OrderDetailDto order)
        {
            OrderDetail = order;

            _snapshotAddTags.Clear();
            _snapshotRemoveTags.Clear();

            LoadExistingTags();
        }

        /// <summary>
        /// Read by tag matching, the constraint checks and GetItemLineItem; RefreshOrder replaces
        /// it.
        /// </summary>
        public OrderDetailDto OrderDetail { get; set; }

        private event EventHandler<OrderTagProcessedEventArgs> OrderTagProcessedEvent;

        /// <summary>
        /// Internal results without a case of their own fall through to FailedToFindSkuMatch.
        /// </summary>
        protected OrderProcessTagResult MapToOrderProcessTagResult(
            InternalOrderProcessTagResult internalOrderProcessTagResult)
        {
            switch (internalOrderProcessTagResult)
            {
                case InternalOrderProcessTagResult.AlreadyInOrder:
                    return OrderProcessTagResult.TagAlreadyReceived;
                case InternalOrderProcessTagResult.AlreadyInSnapshot:
                    return OrderProcessTagResult.TagAlreadyInSnapshot;
                case InternalOrderProcessTagResult.Blocked_NotInWhitelist:
                    return OrderProcessTagResult.Blocked_NotInWhitelist;
                case InternalOrderProcessTagResult.Blocked_InBlacklist:
                    return OrderProcessTagResult.Blocked_InBlacklist;
                case InternalOrderProcessTagResult.Blocked_OrderQtyConstraint:
                    return OrderProcessTagResult.Blocked_OrderQtyConstraint;
                case InternalOrderProcessTagResult.IncorrectOrderState:
                    return OrderProcessTagResult.Blocked_IncorrectOrderState;
                default:
                    return OrderProcessTagResult.FailedToFindSkuMatch;
            }
        }

        public abstract bool CanProcessOrder();

        protected abstract void LoadExistingTags();

        #region Tag Lists

        /// <summary>
        /// Null and empty entries are skipped and the rest are lower-cased with the current
        /// culture; a non-null list, even one left empty, switches the whitelist off.
        /// </summary>
        private void SetBlacklist(List<string> blacklist)
        {
            if (blacklist != null)
            {
                _blacklistTags = new ConcurrentBag<string>();
                blacklist.ForEach(x =>
                {
                    if (!String.IsNullOrEmpty(x))
                    {
                        _blacklistTags.Add(x.ToLower());
                    }
                });

                _whitelistTags = null;
            }

        }

        /// <summary>
        /// Same filtering as SetBlacklist; a non-null whitelist whose entries are all null or empty
        /// ends up empty, so IsTagAllowedInSnapshot rejects every tag.
        /// </summary>
        private void SetWhitelist(List<string> whitelist)
        {
            if (whitelist != null)
            {
                _whitelistTags = new ConcurrentBag<string>();
                whitelist.ForEach(x =>
                {
                    if (!String.IsNullOrEmpty(x))
                    {
                        _whitelistTags.Add(x.ToLower());
                    }
                });

                _blacklistTags = null;
            }
        }
        /// <summary>
        /// The tag is lower-cased so it compares with the lower-cased entries; without a whitelist
        /// every tag is allowed.
        /// </summary>
        public bool IsTagAllowedInSnapshot(string tag)
        {
            if (_whitelistTags != null)
            {
                return _whitelistTags.Contains(tag.ToLower());
            }

            return true;
        }

        /// <summary>
        /// A missing or empty blacklist blocks nothing.
        /// </summary>
        public bool IsTagBlockedFromSnapshot(string tag)
        {
            if (_blacklistTags != null && _blacklistTags.Any())
            {
                return _blacklistTags.Contains(tag.ToLower());
            }

            return false;
        }
        #endregion

        /// <summary>
        /// ConcurrentDictionary.Values returns a point-in-time copy, so the list does not follow
        /// later changes to the snapshot.
        /// </summary>
        public IList<SnapshotTagDto> GetAddTags()
        {
            return _snapshotAddTags.Values.ToList();
        }

        public int GetAddTagsCount()
        {
            return _snapshotAddTags.Count;
        }

        public IList<SnapshotTagDto> GetRemoveTags()
        {
            return _snapshotRemoveTags.Values.ToList();
        }

        public int GetRemoveTagsCount()
        {
            return _snapshotRemoveTags.Count;
        }

        public int GetExistingTagsCount()
        {
            return _existingTags.Count;
        }
        public abstract IProcessTagResult AddTagToAddSnapshot(IRfidTag tag,
            bool forceIgnoreTagList, double amountToAdd = 1, MatchedOrderLine orderLine = null);

        public abstract IProcessTagResult RemoveTagFromAddSnapshot(IRfidTag tag);

        public bool HasTagInAddSnapshot(IRfidTag tag)
        {
            return HasTagInAddSnapshot(tag.TagNumber);
        }

        /// <summary>
        /// Scans every key with a culture-aware, case-insensitive comparison, so "abc" finds a
        /// stored "ABC"; the cost grows with the size of the snapshot.
        /// </summary>
        public bool HasTagInAddSnapshot(string tagNumber)
        {
            return _snapshotAddTags.Keys.Any(t => string.Equals(t, tagNumber, StringComparison.CurrentCultureIgnoreCase));
        }


        protected bool IsTagAlreadyScannedInOrder(string tagNumber)
        {
            return _existingTags.Contains(tagNumber);
        }

        /// <summary>
        /// Private method to add tags to the add inner snapshot, also does validation that
        /// the tag doesn't already exist in the snapshot.
        /// </summary>
        /// <param name="tagNumber">The tag number of the item to add</param>
        /// <param name="forceIgnoreTagList">If true, will not use the tag whitelist/blacklist</param>
        /// <returns>The snapshot add update status.</returns>
        protected InternalOrderProcessTagResult InternalAddTagToAddSnapshot(string tagNumber, bool forceIgnoreTagList)
        {
            // The checks run in a fixed order: order state, snapshot membership, the lists unless
            // forced, then existing order tags. A tag that is both outside the whitelist and
            // already in the order therefore reports Blocked_NotInWhitelist.
            if (!CanProcessOrder())
            {
                return InternalOrderProcessTagResult.IncorrectOrderState;
            }

            if (!HasTagInAddSnapshot(tagNumber))
            {
                if (!forceIgnoreTagList)
                {
                    if (!IsTagAllowedInSnapshot(tagNumber))
                    {
                        return InternalOrderProcessTagResult.Blocked_NotInWhitelist;
                    }

                    if (IsTagBlockedFromSnapshot(tagNumber))
                    {
                        return InternalOrderProcessTagResult.Blocked_InBlacklist;
                    }
                }

                // This check runs even when forceIgnoreTagList is true, so forcing skips only the
                // list checks.
                if (IsTagAlreadyScannedInOrder(tagNumber))
                {
                    return InternalOrderProcessTagResult.AlreadyInOrder;
                }

                var tagSnapshot = new SnapshotTagDto(tagNumber);
                // If another thread inserted the same key after the membership check, AddOrUpdate
                // replaces that entry with this new DTO.
                _snapshotAddTags.AddOrUpdate(tagNumber, tagSnapshot, (k, v) => tagSnapshot);

                return InternalOrderProcessTagResult.SnapshotSuccess;
            }

            return InternalOrderProcessTagResult.AlreadyInSnapshot;
        }

        protected InternalOrderProcessTagResult InternalAddTagToAddSnapshot(IRfidTag tag,
            bool forceIgnoreTagList)
        {
            return InternalAddTagToAddSnapshot(tag.TagNumber, forceIgnoreTagList);
        }

        /// <summary>
        /// Removes the tag with the specified tagNumber from the add inner snapshot.
        /// Returns a success result if the tag doesnt exist in the snapshot.
        /// </summary>
        /// <param name="tagNumber"></param>
        protected InternalOrderProcessTagResult InternalRemoveTagFromAddSnapshot(string tagNumber)
        {
            // The state check comes first, so on an order that cannot be processed even a no-op
            // removal reports IncorrectOrderState.
            if (!CanProcessOrder())
            {
                return InternalOrderProcessTagResult.IncorrectOrderState;
            }

            if (HasTagInAddSnapshot(tagNumber))
            {
                _snapshotAddTags.TryRemove(tagNumber, out var _);
            }

            return InternalOrderProcessTagResult.SnapshotSuccess;
        }

        protected InternalOrderProcessTagResult InternalRemoveTagFromAddSnapshot(IRfidTag tag)
        {
            return InternalRemoveTagFromAddSnapshot(tag.TagNumber);
        }

        public bool HasTagInRemoveSnapshot(IRfidTag tag)
        {
            return HasTagInRemoveSnapshot(tag.TagNumber);
        }

        public bool HasTagInRemoveSnapshot(string tagNumber)
        {
            return _snapshotRemoveTags.Keys.Any(t => string.Equals(t, tagNumber, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Only the order state is checked: no list or existing-tag checks apply, and a tag that is
        /// already present still reports SnapshotSuccess rather than AlreadyInSnapshot.
        /// </summary>
        protected InternalOrderProcessTagResult InternalAddTagToRemoveSnapshot(string tagNumber)
        {
            if (!CanProcessOrder())
            {
                return InternalOrderProcessTagResult.IncorrectOrderState;
            }

            if (!HasTagInRemoveSnapshot(tagNumber))
            {
                var tagSnapshot = new SnapshotTagDto(tagNumber);
                _snapshotRemoveTags.AddOrUpdate(tagNumber, tagSnapshot, (k, v) => tagSnapshot);
            }

            return InternalOrderProcessTagResult.SnapshotSuccess;
        }

        public abstract IProcessTagResult AddTagToRemoveSnapshot(IRfidTag tag);

        protected InternalOrderProcessTagResult InternalAddTagToRemoveSnapshot(IRfidTag tag)
        {
            return InternalAddTagToRemoveSnapshot(tag.TagNumber);
        }

        #region Remove from snapshots


        /// <summary>
        /// Mirrors InternalRemoveTagFromAddSnapshot for the remove snapshot; removing an absent tag
        /// succeeds.
        /// </summary>
        protected InternalOrderProcessTagResult InternalRemoveTagFromRemoveSnapshot(string tagNumber)
        {
            if (!CanProcessOrder())
            {
                return InternalOrderProcessTagResult.IncorrectOrderState;
            }

            if (HasTagInRemoveSnapshot(tagNumber))
            {
                _snapshotRemoveTags.TryRemove(tagNumber, out var _);
            }

            return InternalOrderProcessTagResult.SnapshotSuccess;
        }

        protected InternalOrderProcessTagResult InternalRemoveTagFromRemoveSnapshot(IRfidTag tag)
        {
            return InternalRemoveTagFromRemoveSnapshot(tag.TagNumber);
        }

        public abstract IProcessTagResult RemoveTagFromRemoveSnapshot(IRfidTag tag);

        #endregion

        #region Item Matching

        /// <summary>
        /// Pairs an order sku line with one of its line items.
        /// </summary>
        protected class RemovedSkuItem
        {
            public RemovedSkuItem(ReadOrderSkuDto orderSkuLine, OrderSkuItemDto lineItem)
            {
                OrderSkuLine = orderSkuLine;
                LineItem = lineItem;
            }

            public ReadOrderSkuDto OrderSkuLine { get; set; }
            public OrderSkuItemDto LineItem { get; set; }
        }

        /// <summary>
        /// Finds the Sku or SkuList in OrderSkuList that matches the specified RFID Tag. 
        /// MatchedOrderSku returns the OrderSkuDto and the OrderSkuItemDto if there is a match.
        /// </summary>
        public List<MatchedOrderSku> GetExpectedSkuLinesForTag(IRfidTag tag)
        {
            // Four passes run in turn and the first non-empty one is returned: GTIN on the line's
            // sku, GTIN on its InnerSku, custom prefix on the sku, then custom prefix on the
            // InnerSku. Each MatchedOrderSku carries the id of whichever sku matched, either the
            // line's Id or InnerSku.Id.
            var orderSkuLines = new List<MatchedOrderSku>();
            var gtin = tag == null ? null : Sgtin.GetGtin(tag);
            IEnumerable<ReadOrderSkuDto> matchedLines = null;

            if (!String.IsNullOrEmpty(gtin))
            {
                // Where is deferred, so Any() and the AddRange below each evaluate the filter over
                // OrderSkuList.
                matchedLines = OrderDetail.OrderSkuList.Where(s =>
                    s.SkuEncodingType == SkuEncodingType.UssGtin && Sgtin.MatchesGtin(s, gtin));

                // Try first by sku GTIN
                if (matchedLines != null && matchedLines.Any())
                {
                    orderSkuLines.AddRange(matchedLines.Select(x => new MatchedOrderSku(x, x.Id)));
                    return orderSkuLines;
                }

                // If nothing find for sku, try to find for skulist
                if (matchedLines == null || !matchedLines.Any())
                {
                    matchedLines = OrderDetail.OrderSkuList.Where(s => s.InnerSku != null &&
                        s.InnerSku.SkuEncodingType == SkuEncodingType.UssGtin && Sgtin.MatchesGtin(s.InnerSku, gtin));

                    if (matchedLines != null && matchedLines.Any())
                    {
                        orderSkuLines.AddRange(matchedLines.Select(x => new MatchedOrderSku(x, x.InnerSku.Id)));
                        return orderSkuLines;
                    }
                }
            }

            // Reached when the tag has no GTIN or when neither GTIN pass matched a line.
            if (matchedLines == null || !matchedLines.Any())
            {
                // A null TagNumber yields null, which compares false; otherwise StartsWith is a
                // case-sensitive prefix test, so prefix "AB" matches tag "AB123" but not "ab123".
                matchedLines = OrderDetail.OrderSkuList.Where(s =>
                    s.SkuEncodingType == SkuEncodingType.UssCustomer && (tag.TagNumber?.StartsWith(s.CustomPrefix)) == true);

                if (matchedLines != null && matchedLines.Any())
                {
                    orderSkuLines.AddRange(matchedLines.Select(x => new MatchedOrderSku(x, x.Id)));
                    return orderSkuLines;
                }

                // If nothing find for sku, try to find for skulist
                if (matchedLines == null || !matchedLines.Any())
                {
                    matchedLines = OrderDetail.OrderSkuList.Where(s =>
                        s.InnerSku != null && s.InnerSku.SkuEncodingType == SkuEncodingType.UssCustomer &&
                        (tag.TagNumber?.StartsWith(s.InnerSku.CustomPrefix)) == true);

                    if (matchedLines != null && matchedLines.Any())
                    {
                        orderSkuLines.AddRange(matchedLines.Select(x => new MatchedOrderSku(x, x.InnerSku.Id)));
                        return orderSkuLines;
                    }
                }
            }

            return orderSkuLines;
        }

        #endregion

        #region Over count validation
        /// <summary>
        /// The action is taken from the line, then from the order, and defaults to Ignore. Ignore
        /// and Warn always allow; any other action compares the projected count with the required
        /// count.
        /// </summary>
        public bool CanReceiveAgainstSku(MatchedOrderSku matchedOrderSku, double amountToAdd)
        {
            var orderQtyActionType = matchedOrderSku.OrderSkuLine.OrderQtyConstraintAction
                                     ?? OrderDetail.OrderQtyConstraintAction ?? OrderQtyActionType.Ignore;
            switch (orderQtyActionType)
            {
                case OrderQtyActionType.Ignore:
                    return true;
                case OrderQtyActionType.Warn:
                    return true;
            }

            //validate we the expected to receive
            var future = matchedOrderSku.GetFutureReceiveCount(amountToAdd);
            // The 0.01 tolerance absorbs floating-point error. With 10 required, a projected 10
            // gives 0 and is allowed, a projected 10.005 is allowed, and a projected 11 gives 1
            // and is refused.
            var leftToReceive = future - matchedOrderSku.OrderSkuLine.RequiredCount;

            return leftToReceive < 0.01;
        }

        /// <summary>
        /// Same resolution and tolerance as CanReceiveAgainstSku, applied to the projected
        /// allocation count for amountToAdd.
        /// </summary>
        public bool CanAllocateAgainstSku(MatchedOrderSku matchedOrderSku, double amountToAdd)
        {
            var orderQtyActionType = matchedOrderSku.OrderSkuLine.OrderQtyConstraintAction
                                     ?? OrderDetail.OrderQtyConstraintAction ?? OrderQtyActionType.Ignore;
            switch (orderQtyActionType)
            {
                case OrderQtyActionType.Ignore:
                    return true;
                case OrderQtyActionType.Warn:
                    return true;
            }

            //validate amount to allocate
            var future = matchedOrderSku.GetFutureAllocateCount(amountToAdd);
            var leftToReceive = future - matchedOrderSku.OrderSkuLine.RequiredCount;

            return leftToReceive < 0.01;
        }

        /// <summary>
        /// Determines if a sku line can be allocated by comparing the allocated count to the required count.
        /// Takes into account the OrderQtyActionType to determine if the sku line can be allocated.
        /// </summary>
        /// <param name="orderSku">OrderSkuLine being processed.</param>
        /// <returns>If the line is valid to add.</returns>
        public bool CanAllocateSkuLine(ReadOrderSkuDto orderSku)
        {
            // Unlike CanAllocateAgainstSku, this uses the current AllocatedCount with nothing
            // added, so a line at exactly its required count still passes (10 - 10 = 0).
            var orderQtyActionType = orderSku.OrderQtyConstraintAction
                                     ?? OrderDetail.OrderQtyConstraintAction ?? OrderQtyActionType.Ignore;
            switch (orderQtyActionType)
            {
                case OrderQtyActionType.Ignore:
                    return true;
                case OrderQtyActionType.Warn:
                    return true;
            }

            var leftToAllocate = orderSku.AllocatedCount - orderSku.RequiredCount;
            return leftToAllocate < 0.01;
        }

        /// <summary>
        /// Determines if a sku line can be received by comparing the received count to the required count.
        /// Takes into account the OrderQtyActionType to determine if the sku line can be allocated.
        /// </summary>
        /// <param name="orderSku">OrderSkuLine being processed.</param>
        /// <returns>If the line is valid to add.</returns>
        public bool CanReceiveSkuLine(ReadOrderSkuDto orderSku)
        {
            var orderQtyActionType = orderSku.OrderQtyConstraintAction
                                     ?? OrderDetail.OrderQtyConstraintAction ?? OrderQtyActionType.Ignore;
            switch (orderQtyActionType)
            {
                case OrderQtyActionType.Ignore:
                    return true;
                case OrderQtyActionType.Warn:
                    return true;
            }

            // Same test on ReceivedCount; with 10 required, 10 received passes and 11 received
            // fails.
            var leftToReceive = orderSku.ReceivedCount - orderSku.RequiredCount;
            return leftToReceive < 0.01;
        }
        #endregion

        #region Helpers


        protected string GetGtin(IRfidTag tag)
        {
            return Sgtin.GetGtin(tag);
        }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive here, unlike the snapshot lookups; it
        /// returns the first matching item, or null when none matches.
        /// </summary>
        public ReadOrderItemDto GetItemLineItem(IRfidTag tag)
        {
            return OrderDetail.OrderItemList.FirstOrDefault(i => string.Equals(i.TagNumber, tag.TagNumber));
        }

        #endregion
    }

    /// <summary>
    /// Configuration passed to the processor constructor and kept in the protected _settings field,
    /// where derived processors can reach it.
    /// </summary>
    public class OrderProcessorSettings
    {
        public OrderProcessorType ProcessorType { get; set; }
        public bool EnableRealTimeValidation { get; set; }
        public bool ResolveUnknownSkus { get; set; }
        public bool ResolveUnknownItems { get; set; }
        public bool UseWhitelist { get; set; }
        public bool IncludeChildPlaceTags { get; set; }
        public bool UseBlacklist { get; set; }
        public bool NotifyOnceComplete { get; set; }
        public int NotifyThresholdItems { get; set; }
    }
}
