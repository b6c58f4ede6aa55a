/*
 * One SKU in a bulk upsert. Every field can be null except Indicator, so any of them can be left
 * unset. Each related record (merchandise department, category, brand, product family, style,
 * season, primary supplier, size, colour) appears as a trio of Id, ExternalRef and Name. Enum
 * fields go through TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.BulkUpsert
{
    public class UpsertSkuDto
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Indicator never reads as null or empty: it starts at "0", and the setter swaps null or
        /// "" for "0".
        /// </summary>
        private string _indicator = "0";
        public string Indicator
        {
            get => _indicator;
            // Example: setting null or "" stores "0"; setting "5" stores "5"; whitespace such as "
            // " is kept as is.
            set => _indicator = string.IsNullOrEmpty(value) ? "0" : value;
        }

        /// <summary>
        /// CompanyPrefix, ItemReference and CustomPrefix are plain strings with no defaulting,
        /// unlike Indicator.
        /// </summary>
        public string CompanyPrefix { get; set; }
        public string ItemReference { get; set; }
        public string CustomPrefix { get; set; }


        public string SkuNumber { get; set; }
        public string BarcodeNumber { get; set; }
        public string ExternalRef { get; set; }

        public Guid? ItemTemplateId { get; set; }

        /// <summary>
        /// SkuEncodingType and the other enum fields are nullable, so an omitted value stays null
        /// rather than taking the enum's first member.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuEncodingType? SkuEncodingType { get; set; }
        public int? InnerQuantity { get; set; }
        public double? UpperBound { get; set; }
        public double? LowerBound { get; set; }

        public bool? AutoCreate { get; set; }

        public bool? IsSkuLevelCost { get; set; }
        public double? UnitCost { get; set; }
        public string ItemCode { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuType? SkuType { get; set; }

        /// <summary>
        /// SkuExtendedPropertyList is not initialised, so it stays null unless set.
        /// </summary>
        public IList<WriteSkuExtendedPropertyDto> SkuExtendedPropertyList { get; set; }

        public Guid? MerchandiseDepartmentId { get; set; }
        public string MerchandiseDepartmentExternalRef { get; set; }
        public string MerchandiseDepartmentName { get; set; }

        public Guid? CategoryId { get; set; }
        public string CategoryExternalRef { get; set; }
        public string CategoryName { get; set; }

        public Guid? BrandId { get; set; }
        public string BrandExternalRef { get; set; }
        public string BrandName { get; set; }

        public Guid? ProductFamilyId { get; set; }
        public string ProductFamilyExternalRef { get; set; }
        public string ProductFamilyName { get; set; }

        public Guid? StyleId { get; set; }
        public string StyleExternalRef { get; set; }
        public string StyleName { get; set; }

        public Guid? SeasonId { get; set; }
        public string SeasonExternalRef { get; set; }
        public string SeasonName { get; set; }

        public Guid? PrimarySupplierId { get; set; }
        public string PrimarySupplierExternalRef { get; set; }
        public string PrimarySupplierName { get; set; }

        public Guid? SizeId { get; set; }
        public string SizeExternalRef { get; set; }
        public string SizeName { get; set; }

        public Guid? ColourId { get; set; }
        public string ColourExternalRef { get; set; }
        public string ColourName { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Gender? Gender { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuLifecycleState? LifecycleState { get; set; }

        /// <summary>
        /// Prices use decimal, while UnitCost uses double.
        /// </summary>
        public decimal? RetailPrice { get; set; }
        public decimal? SalePrice { get; set; }
        public decimal? MemberPrice { get; set; }
    }
}
