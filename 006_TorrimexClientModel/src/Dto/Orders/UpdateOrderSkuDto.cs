/*
 * Adds an optional OrderSkuId to the SKU line. Both constructors chain to AddOrderSkuDto, so
 * ExtendedProperties starts empty.
 */
using System;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class UpdateOrderSkuDto : AddOrderSkuDto
    {
        public UpdateOrderSkuDto() : base()
        {
        }

        public UpdateOrderSkuDto(Guid skuId, double requiredCount) : base(skuId, requiredCount)
        {
        }

        public Guid? OrderSkuId { get; set; }
    }
}
