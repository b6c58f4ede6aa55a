/*
 * Holds one record of a SKU's price change, pairing old and new values for retail, sale and member
 * price and unit cost, with when it happened and who made it.
 */
using System;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class SkuPriceHistoryDto
    {
        public Guid Id { get; set; }
        public Guid SkuMasterId { get; set; }
        public decimal? OldRetailPrice { get; set; }
        public decimal? NewRetailPrice { get; set; }
        public decimal? OldSalePrice { get; set; }
        public decimal? NewSalePrice { get; set; }
        public decimal? OldMemberPrice { get; set; }
        public decimal? NewMemberPrice { get; set; }
        public decimal? OldUnitCost { get; set; }
        public decimal? NewUnitCost { get; set; }
        public DateTimeOffset ChangedAt { get; set; }
        public Guid? ChangedByUserId { get; set; }
        public string ChangedByUserFullName { get; set; }
    }
}
