/*
 * Item record for integration messages. It carries location, quantity and cost, state, sku,
 * current and assigned places, person, department, tags and extended properties.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class ItemIntegrationDto
    {
        #region Properties

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public string? AssetNumber { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable independently, so either one can be missing.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public DateTimeOffset? DateLastMoved { get; set; }
        /// <summary>
        /// Quantity is a required decimal; Multiplier and UnitCost are optional.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal? Multiplier { get; set; }
        public decimal? UnitCost { get; set; }
        /// <summary>
        /// IsSkuLevelCost travels next to UnitCost; no cost rule is applied in this type.
        /// </summary>
        public bool IsSkuLevelCost { get; set; }
        /// <summary>
        /// StringEnumConverter writes and reads State as its enum member name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ItemStateType State { get; set; }
        public SkuIntegrationDto Sku { get; set; }
        public PlaceIntegrationDto Place { get; set; }
        public PersonIntegrationDto Person { get; set; }
        public PlaceIntegrationDto AssignedPlace { get; set; }
        public DepartmentIntegrationDto Department { get; set; }
        public IList<IntegrationExtendedProperty> ExtendedPropertyList { get; set; }
        public IList<TagIntegrationDto> TagList { get; set; }

        /// <summary>
        /// Both lists start empty; Sku, Place, Person, AssignedPlace and Department stay null until
        /// set.
        /// </summary>
        public ItemIntegrationDto()
        {
            TagList = new List<TagIntegrationDto>();
            ExtendedPropertyList = new List<IntegrationExtendedProperty>();

        }
        #endregion
    }
}
