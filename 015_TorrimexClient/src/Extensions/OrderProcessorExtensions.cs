/*
 * Helpers for processing orders. The ConsolidatedOrderLineId overloads all call the Guid-and-list
 * version, which builds a line key from a sku id and its extended-property constraints using
 * AsString. DoesTagMatchSku matches an RFID tag to an order sku line, or to its inner sku, first
 * by GTIN through MatchesGtin and then by custom tag prefix. Other members count allocated or
 * received items for a stage, convert operators and save results into other enums, copy an order's
 * header into an AddOrderDto, and pair each order result with its background task ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Processors.Encoding;
using Melvetor.Squid.Hardware.Contract.Model;
using Torrimex.Client.Model.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
namespace Torrimex.Client.Extensions
{
    public static class OrderProcessorExtensions
    {

        public static string ConsolidatedOrderLineId(this SkuSummaryDto dto)
        {
            return ConsolidatedOrderLineId(dto.Id, null);
        }

        public static string ConsolidatedOrderLineId(this UpdateOrderSkuDto dto)
        {
            return ConsolidatedOrderLineId(dto.SkuId, dto.ExtendedProperties);
        }

        public static string ConsolidatedOrderLineId(this ReadOrderSkuDto dto)
        {
            return ConsolidatedOrderLineId(dto.Id, dto.ExtendedProperties);
        }

        /// <summary>
        /// The key is the sku id, followed by "_" and the constraints joined with "_", each
        /// formatted as "id-operator-value". For example, constraints with ids 2 and 1 appear in
        /// the order 1 then 2, so the key does not depend on the order of the list. A null or empty
        /// list gives just the id, so the SkuSummaryDto overload, which passes null, produces the
        /// same key as a dto with no constraints.
        /// </summary>
        public static string ConsolidatedOrderLineId(Guid skuId, IList<OrderSkuExtendedPropertyDto> orderSkuExtendedProperties)
        {
            string result = skuId.ToString();
            if (orderSkuExtendedProperties != null && orderSkuExtendedProperties.Any())
            {
                result += "_" + string.Join("_", orderSkuExtendedProperties.OrderBy(x => x.ExtendedPropertyId).Select(x => x.AsString()));
            }
            return result;
        }

        public static string AsString(this OrderSkuExtendedPropertyDto dto)
        {
            return $"{dto.ExtendedPropertyId}-{dto.Operator}-{dto.Value}";
        }

        /// <summary>
        /// For Allocating, adds the allocated items of every sku line to the number of item lines
        /// marked allocated. For example, sku lines holding 3 and 2 allocated items plus 1
        /// allocated item line of 4 give 6. Receiving works the same way with received items. Any
        /// other stage gives 0.
        /// </summary>
        public static int GetTotalItems(this OrderDetailDto order, OrderProcessStage stage)
        {
           if (stage == OrderProcessStage.Allocating)
            {
                return order.OrderSkuList.Sum(y => y.AllocatedItems.Count) + order.OrderItemList.Count(x => x.IsAllocated);
            }
            else if (stage == OrderProcessStage.Receiving)
            {
                return order.OrderSkuList.Sum(y => y.ReceivedItems.Count) + order.OrderItemList.Count(x => x.IsReceived);
            }
            return 0;
        }

        /// <summary>
        /// An operator that none of the cases cover falls back to EqualTo.
        /// </summary>
        public static ComparisonType ToComparisonType(this OrderSkuExtendedPropertyDto constraint)
        {
            switch(constraint.Operator)
            {
                case OrderSkuExtendedPropertyComparatorType.EqualTo:
                    return ComparisonType.EqualTo;
                case OrderSkuExtendedPropertyComparatorType.NotEqualTo:
                    return ComparisonType.NotEqualTo;
                case OrderSkuExtendedPropertyComparatorType.LessThan:
                    return ComparisonType.LessThan;
                case OrderSkuExtendedPropertyComparatorType.LessThanOrEqualTo:
                    return ComparisonType.LessThanOrEqualTo;
                case OrderSkuExtendedPropertyComparatorType.GreaterThan:
                    return ComparisonType.GreaterThan;
                case OrderSkuExtendedPropertyComparatorType.GreaterThanOrEqualTo:
                    return ComparisonType.GreaterThanOrEqualTo;
            }

            return ComparisonType.EqualTo;
        }

        /// <summary>
        /// A null result gives the enum's default (zero) value without checking IsSuccess.
        /// </summary>
        public static ProcessingOrderSaveResult ToProcessingOrderSaveResult(this RequestResult<OrderOperationResultDto> result)
        {
            if(result == null)
            {
                return default(ProcessingOrderSaveResult);
            }

            if (!result.IsSuccess)
            {
                return ProcessingOrderSaveResult.Failed;
            }
            return ProcessingOrderSaveResult.Success;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins: the tag's GTIN against this line's
        /// sku, then against the inner sku, then this line's custom prefix, then the inner sku's
        /// prefix. When both skus would match, the outer line's Id is returned. Returns null when
        /// nothing matches.
        /// </summary>
        public static Guid? DoesTagMatchSku(this ConsolidatedOrderSkuLine sku, IRfidTag tag)
        {
            var gtinMatch = false;
            var gtin = tag is null ? null : Sgtin.GetGtin(tag);
            if (!string.IsNullOrEmpty(gtin))
            {
                gtinMatch = sku.MatchesGtin(gtin);
                if(gtinMatch)
                {
                    return sku.Id;
                }

                gtinMatch = sku.InnerSku != null && sku.InnerSku.MatchesGtin(gtin);
                if (gtinMatch)
                {
                    return sku.InnerSku.Id;
                }
            }

            // The prefix test only applies to skus whose encoding is Custom, and only when the tag
            // has a tag number.
            gtinMatch = sku.SkuEncodingType == SkuEncodingType.Custom && tag.TagNumber != null && tag.TagNumber.StartsWith(sku.CustomPrefix);
            if (gtinMatch)
            {
                return sku.Id;
            }

            gtinMatch = sku.InnerSku != null && sku.InnerSku.SkuEncodingType == SkuEncodingType.Custom && tag.TagNumber != null && tag.TagNumber.StartsWith(sku.InnerSku.CustomPrefix);
            if (gtinMatch)
            {
                return sku.InnerSku.Id;
            }

            return null;
        }

        /// <summary>
        /// Check whether the Sku matches a gtin, either by its own barcode
        /// (SkuEncodingType set as Barcode) or by one of its additional barcodes.
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="gtin"></param>
        /// <returns></returns>
        public static bool MatchesGtin(this ConsolidatedOrderSkuLine dto, string gtin)
        {
            // A null or empty GTIN never matches.
            return !string.IsNullOrEmpty(gtin) && (dto.MatchesBarcodeOrComponents(gtin) || dto.MatchesAdditionalBarcode(gtin));
        }


        private static bool MatchesAdditionalBarcode(this ConsolidatedOrderSkuLine dto, string gtin)
        {
            // Additional barcodes are compared whatever the sku's encoding type is, ignoring case.
            return dto.AdditionalBarcodes.Any(x => gtin.Equals(x.BarcodeNumber, StringComparison.InvariantCultureIgnoreCase));
        }

        private static bool MatchesBarcodeOrComponents(this ConsolidatedOrderSkuLine dto, string gtin)
        {
            // Only Barcode-encoded skus match here. The GTIN is compared with BarcodeNumber
            // ignoring case, or compared exactly with the GTIN that SgtinTagCoder builds from the
            // company prefix and item reference as a POS item.
            return dto.SkuEncodingType == SkuEncodingType.Barcode
                && (gtin.Equals(dto.BarcodeNumber, StringComparison.InvariantCultureIgnoreCase)
                || gtin.Equals(SgtinTagCoder.ToGtin(SgtinTagCoder.MerchandiseType.PosItem, dto.CompanyPrefix, dto.ItemReference)));
        }

        /// <summary>
        /// Only the listed header settings are copied. The order's sku and item lines are not
        /// carried over.
        /// </summary>
        public static  AddOrderDto ToAddOrderDto(this OrderDetailDto detail)
        {
            var addOrderDto = new AddOrderDto();
            addOrderDto.OrderType = detail.OrderType;
            addOrderDto.CustomerOrderNumber = detail.CustomerOrderNumber;
            addOrderDto.ToPlaceId = detail.ToPlaceId;
            addOrderDto.FromPlaceId = detail.FromPlaceId;
            addOrderDto.CustomerId = detail.CustomerId;
            addOrderDto.DeliverToPersonId = detail.DeliverToPersonId;
            addOrderDto.EnableCustomPropertyConstraint = detail.EnableCustomPropertyConstraint;
            addOrderDto.OrderFromPlaceAction = detail.OrderFromPlaceAction;
            addOrderDto.OrderQtyConstraintAction = detail.OrderQtyConstraintAction;
            addOrderDto.EnableOrderFromPlaceConstraint = detail.EnableOrderFromPlaceConstraint;
            addOrderDto.AutoReceiptOrder = detail.AutoReceiptOrder;
            addOrderDto.OrderReceiptConstraint = detail.OrderReceiptConstraint;
            addOrderDto.IncludeOrderFromPlaceChildren = detail.IncludeOrderFromPlaceChildren;
            return addOrderDto;
        }

        /// <summary>
        /// Produces one record per order result, pairing the order id with that order's background
        /// task ids.
        /// </summary>
        public static List<OrderBackgroundRecord> GetOrderBackgroundRecords(this SaveProcessingOrdersResult result)
        {
            return result.OrderResults.Select(x => new OrderBackgroundRecord(x.OrderId, x.BackgroundTaskIds)).ToList();
        }

        public static List<OrderBackgroundRecord> GetOrderBackgroundRecords(this CompleteProcessingOrdersResult result)
        {
            return result.OrderResults.Select(x => new OrderBackgroundRecord(x.OrderId, x.BackgroundTaskIds)).ToList();
        }
    }
}
