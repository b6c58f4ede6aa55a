/*
 * Sku record for integration messages: template, numbering fields, encoding and sku type, an
 * optional nested inner sku with its quantity, bounds, cost settings and extended properties.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class SkuIntegrationDto
    {
        #region Properties

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; } = null!;
        public string? CompanyPrefix { get; set; }
        public string? ItemReference { get; set; }
        public string? CustomPrefix { get; set; }
        public string? Thumbnail { get; set; }
        public string? SkuNumber { get; set; }
        public string? BarcodeNumber { get; set; }
        /// <summary>
        /// EncodingType and SkuType each travel as their enum member name through
        /// StringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SkuEncodingType EncodingType { get; set; }
        /// <summary>
        /// InnerSku has this same type, so one sku can nest another; serialization follows the
        /// chain until it reaches a null InnerSku.
        /// </summary>
        public SkuIntegrationDto? InnerSku { get; set; }
        public int? InnerQuantity { get; set; }
        /// <summary>
        /// Both bounds are optional decimals; nothing here checks that LowerBound stays at or below
        /// UpperBound.
        /// </summary>
        public decimal? UpperBound { get; set; }
        public decimal? LowerBound { get; set; }
        /// <summary>
        /// IsSkuLevelCost is nullable here, unlike the non-nullable flag on ItemIntegrationDto.
        /// </summary>
        public bool? IsSkuLevelCost { get; set; }
        public decimal? UnitCost { get; set; }
        public bool AutoCreate { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public SkuType SkuType { get; set; }
        public string? ItemCode { get; set; }
        public IList<IntegrationExtendedProperty> ExtendedPropertyList { get; set; }

        #endregion

        /// <summary>
        /// Only ExtendedPropertyList starts empty; InnerSku stays null until set.
        /// </summary>
        public SkuIntegrationDto()
        {
            ExtendedPropertyList = new List<IntegrationExtendedProperty>();
        }
    }
}
