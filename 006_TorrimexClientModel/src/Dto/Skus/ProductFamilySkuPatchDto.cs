/*
 * Patch of SKU fields in which each value sits beside a boolean Set flag, so a payload carries
 * both a possibly null value and, separately, whether that field is to be applied. Enum values are
 * read through TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class ProductFamilySkuPatchDto
    {
        /// <summary>
        /// Flag and value are independent properties: assigning MerchandiseDepartmentId alone
        /// leaves SetMerchandiseDepartment false, and both must be set together.
        /// </summary>
        public bool SetMerchandiseDepartment { get; set; }
        public Guid? MerchandiseDepartmentId { get; set; }

        public bool SetCategory { get; set; }
        public Guid? CategoryId { get; set; }
        public bool SetBrand { get; set; }
        public Guid? BrandId { get; set; }
        public bool SetStyle { get; set; }
        public Guid? StyleId { get; set; }
        public bool SetSeason { get; set; }
        public Guid? SeasonId { get; set; }
        public bool SetPrimarySupplier { get; set; }
        public Guid? PrimarySupplierId { get; set; }

        public bool SetGender { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Gender? Gender { get; set; }

        public bool SetRetailPrice { get; set; }
        public decimal? RetailPrice { get; set; }

        public bool SetSalePrice { get; set; }
        public decimal? SalePrice { get; set; }

        public bool SetMemberPrice { get; set; }
        public decimal? MemberPrice { get; set; }

        /// <summary>
        /// Unit cost and the three prices are nullable decimals, so a true flag may carry null as
        /// well as an amount.
        /// </summary>
        public bool SetUnitCost { get; set; }
        public decimal? UnitCost { get; set; }

        /// <summary>
        /// The string fields follow the same pairing, where null and empty are distinct values.
        /// </summary>
        public bool SetName { get; set; }
        public string Name { get; set; }

        public bool SetDescription { get; set; }
        public string Description { get; set; }

        public bool SetSkuNumber { get; set; }
        public string SkuNumber { get; set; }

        public bool SetLifecycleState { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuLifecycleState? LifecycleState { get; set; }
    }
}
