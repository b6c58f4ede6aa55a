/*
 * Pairs a SKU id with a consolidated line it matched, which may be the line's own SKU or its inner
 * SKU, and answers questions about that pairing.
 */
using System;
using System.Linq;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Orders
{
    public class ConsolidatedSkuLineMatch
    {
        public Guid SkuId { get; private set; }
        public ConsolidatedOrderSkuLine SkuLine { get; private set; }

        public ConsolidatedSkuLineMatch(Guid skuId, ConsolidatedOrderSkuLine skuLine)
        {
            SkuId = skuId;
            SkuLine = skuLine;
        }

        /// <summary>
        /// True when the id is the line's own SKU and that SKU is Standard, or the id is the inner
        /// SKU and the inner SKU is Standard.
        /// </summary>
        public bool IsStandardSkuTag()
        {
            return (SkuId == SkuLine.Id && SkuLine.SkuType == SkuType.Standard) ||
                   (SkuLine.InnerSku != null && SkuId == SkuLine.InnerSku.Id && SkuLine.InnerSku.SkuType == SkuType.Standard);
        }

        public bool HasSkulineConstraints()
        {
            return SkuLine.ExtendedProperties?.Any() ?? false;
        }
    }
}
