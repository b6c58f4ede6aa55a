/*
 * Keeps a per-line print tracking list in step with an order detail snapshot, so that tag print
 * counts survive when the order is refreshed. Update stores the new detail and then reconciles the
 * list. Lines are matched by SKU Id plus PickSequence: matched lines are updated in place with the
 * order state, new SKUs get new lines, and lines whose key no longer appears are dropped.
 * RecordTagPrinted and GetPrintedTagCount find a line by outer or inner SKU id, then add to or
 * read its tag count.
 */
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Enums;
using Melvetor.Squid.Lite.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Model
{
    public class OrderPrintModel
    {
        private List<ActionableReadOrderSkuDto> _orderSkuLinePrintModels = new List<ActionableReadOrderSkuDto>();

        /// <summary>
        /// Only the JSON attribute and Update set this; the private setter keeps callers going
        /// through Update, so the line list is always reconciled with it.
        /// </summary>
        private OrderDetailDto _orderDetail;

        [JsonProperty]
        public OrderDetailDto OrderDetail
        {
            get => _orderDetail;
            private set => _orderDetail = value;
        }

        public List<ActionableReadOrderSkuDto> OrderSkuLinePrintModels
        {
            get => _orderSkuLinePrintModels;
            set => _orderSkuLinePrintModels = value;
        }

        public OrderPrintModel() { }
        public OrderPrintModel(OrderDetailDto dto)
        {
            Update(dto);
        }

        public void Update(OrderDetailDto dto)
        {
            OrderDetail = dto;
            UpdateOrderSkuLines();
           
        }


        /// <summary>
        /// Throws if OrderDetail or its OrderSkuList is null. Two SKUs with the same Id and
        /// PickSequence share one line: the first adds it and the second updates it again.
        /// </summary>
        private void UpdateOrderSkuLines()
        {
            foreach (var sku in OrderDetail.OrderSkuList)
            {
                var existing = OrderSkuLinePrintModels.FirstOrDefault(m => m.SkuDto.Id == sku.Id && m.SkuDto.PickSequence == sku.PickSequence);
                if (existing != null)
                {
                    existing.Update(sku, OrderDetail.OrderState);
                }
                else
                {
                    OrderSkuLinePrintModels.Add(new ActionableReadOrderSkuDto(sku, OrderDetail.OrderState));
                }
            }

            // Deleting by key after the add/update pass means a SKU whose PickSequence changed
            // gets a new line while its old line is removed, rather than the old line being
            // updated.
            var currentSkuIds = OrderDetail.OrderSkuList.Select(x => new { Id = x.Id, PickSequence = x.PickSequence });
            var toDelete = OrderSkuLinePrintModels.Where(x => !currentSkuIds.Any(y => y.Id == x.SkuDto.Id && y.PickSequence == x.SkuDto.PickSequence)).ToList();
            OrderSkuLinePrintModels.RemoveBy(x => toDelete.Contains(x));
        }

        public void RecordTagPrinted(Guid skuId)
        {
            // The first line whose SKU or inner SKU has this id wins; an id with no line is
            // ignored.
            var skuLine = OrderSkuLinePrintModels
                    .FirstOrDefault(m => m.SkuDto.Id == skuId || m.SkuDto.InnerSku?.Id == skuId);

            if (skuLine != null)
            {
                skuLine.CountTagPrint(skuId);
            }
        }

        public double GetPrintedTagCount(Guid skuId)
        {
            var skuLine = OrderSkuLinePrintModels
                                   .FirstOrDefault(m => m.SkuDto.Id == skuId || m.SkuDto.InnerSku?.Id == skuId);

            if (skuLine != null)
            {
                return skuLine.GetTagPrintCount();
            }

            // A SKU with no matching line reads as zero printed tags.
            return 0;
        }

    }
}
