/*
 * Defines the shared SKU data contract that summary and detail SKU DTOs derive from, holding
 * identity, coding, classification, pricing and timing fields. Properties tagged with
 * WebTableProperty("SkuSummaryList") are marked for that table, and enum-typed properties are read
 * and written through TolerantStringEnumConverter by way of Newtonsoft's JsonConverter attribute.
 * The copy constructor first hands the source to the EntityDtoBase constructor and then copies
 * this class's own properties by reflection, so derived types must copy their own additions.
 */
using System;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Internal;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Skus
{
    public abstract class BaseSkuDto : EntityDtoBase
    {
        public BaseSkuDto()
        {
        }

        /// <summary>
        /// Copy constructor; base(dto) runs before the null check, so the base constructor also
        /// receives a null source.
        /// </summary>
        public BaseSkuDto(BaseSkuDto dto) : base(dto)
        {
            if (dto is null)
            {
                return;
            }

            // DeclaredProperties of the fixed type BaseSkuDto covers only properties declared in
            // this class, not inherited ones nor ones added by a subclass, even when the source is
            // a subclass instance.
            var typeInfo = typeof(BaseSkuDto);

            var currentInfo = typeInfo.GetTypeInfo();
            var newPropList = currentInfo.DeclaredProperties;

            foreach (var deletedProperty in newPropList)
            {
                // Only properties with both a getter and a setter are copied, and each value is
                // assigned exactly as GetValue returns it, with no deep copy.
                if (deletedProperty.CanWrite && deletedProperty.CanRead)
                {
                    var value = deletedProperty.GetValue(dto);
                    deletedProperty.SetValue(this, value);
                }
            }
        }

        [WebTableProperty("SkuSummaryList")] public string Name { get; set; }
        public string Description { get; set; }
        public Guid TemplateId { get; set; }

        [WebTableProperty("SkuSummaryList")] public string TemplateName { get; set; }

        [WebTableProperty("SkuSummaryList")] public string CompanyPrefix { get; set; }

        [WebTableProperty("SkuSummaryList")] public string ItemReference { get; set; }

        [WebTableProperty("SkuSummaryList")] public string Indicator { get; set; }
        [WebTableProperty("SkuSummaryList")] public string CustomPrefix { get; set; }

        [WebTableProperty("SkuSummaryList")] public string SkuNumber { get; set; }

        [WebTableProperty("SkuSummaryList")] public string BarcodeNumber { get; set; }

        [WebTableProperty("SkuSummaryList")] public string ExternalRef { get; set; }

        /// <summary>
        /// Serialized through TolerantStringEnumConverter rather than the default enum handling;
        /// the same applies to SkuType, Gender and LifecycleState.
        /// </summary>
        [WebTableProperty("SkuSummaryList")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuEncodingType SkuEncodingType { get; set; }

        /// <summary>
        /// These nullable numbers, flags and ids can be left unset, unlike TemplateId, AutoCreate
        /// and the two non-nullable enums, which default to their zero values.
        /// </summary>
        public int? InnerQuantity { get; set; }
        public decimal? UpperBound { get; set; }
        public decimal? LowerBound { get; set; }
        public bool AutoCreate { get; set; }
        public bool? IsSkuLevelCost { get; set; }
        public decimal? UnitCost { get; set; }

        [WebTableProperty("SkuSummaryList")]
        [JsonConverter(typeof(TolerantStringEnumConverter))] 
        public SkuType SkuType { get; set; }
        [WebTableProperty("SkuSummaryList")] public string ItemCode { get; set; }
        public string Thumbnail { get; set; }
        public string MediaFriendlyName { get; set; }
        public Guid? DefaultLabelTemplateId { get; set; }
        public string DefaultLabelTemplateName { get; set; }
        public Guid? MerchandiseDepartmentId { get; set; }
        public string MerchandiseDepartmentName { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryName { get; set; }
        public Guid? BrandId { get; set; }
        public string BrandName { get; set; }
        public Guid? ProductFamilyId { get; set; }
        public string ProductFamilyName { get; set; }
        public Guid? StyleId { get; set; }
        public string StyleName { get; set; }
        public Guid? SeasonId { get; set; }
        public string SeasonName { get; set; }
        public Guid? PrimarySupplierId { get; set; }
        public string PrimarySupplierName { get; set; }
        public Guid? SizeId { get; set; }
        public string SizeName { get; set; }
        public Guid? ColourId { get; set; }
        public string ColourName { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Gender? Gender { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuLifecycleState? LifecycleState { get; set; }

        public decimal? RetailPrice { get; set; }
        public decimal? SalePrice { get; set; }
        public decimal? MemberPrice { get; set; }
        public DateTimeOffset? PriceEffectiveFrom { get; set; }
        public DateTimeOffset? FirstReceivedAt { get; set; }
        public DateTimeOffset? LastSoldAt { get; set; }
    }
}
