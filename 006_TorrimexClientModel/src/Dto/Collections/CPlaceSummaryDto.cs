/*
 * Summarises a place for collection data, built by reflection from a PlaceSummaryDto or refreshed
 * in place from another CPlaceSummaryDto. The constructor passes the source to the base
 * constructor and copies each readable source property into the same-named writable property
 * declared here. Unlike the item summary, it does not set DbState and does not upper-case
 * TagNumber. UpdateFromSummary copies all declared read/write properties and then updates the base
 * fields.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CPlaceSummaryDto : EntityDtoBase
    {
        public CPlaceSummaryDto()
        {}

        public CPlaceSummaryDto(PlaceSummaryDto dto) : base(dto)
        {
            // A null source skips copying, leaving the declared properties at their defaults.
            if (dto == null)
                return;
            var sourceType = typeof(PlaceSummaryDto);
            // Only properties declared on PlaceSummaryDto itself are listed; inherited ones are
            // not copied here, and names must match exactly.
            var sourceProperties = sourceType.GetTypeInfo().DeclaredProperties;

            var thisType = typeof(CPlaceSummaryDto);
            var thisProperties = thisType.GetTypeInfo().DeclaredProperties;

            foreach (var property in sourceProperties)
            {
                var thisProperty = thisProperties.FirstOrDefault(b => b.Name == property.Name);
                if (thisProperty != null && thisProperty.CanWrite && property.CanRead)
                {
                    var newVal = property.GetValue(dto);
                    thisProperty.SetValue(this, newVal);
                }
            }
        }

        /// <summary>
        /// Every declared read/write property is overwritten, nulls included, before
        /// UpdateEntityDtoBase runs with updateVersion; a null argument changes nothing.
        /// </summary>
        public void UpdateFromSummary(CPlaceSummaryDto dto, bool updateVersion = true)
        {
            if (dto == null)
                return;
            var ourType = typeof(CPlaceSummaryDto);
            var ourProperties = ourType.GetTypeInfo().DeclaredProperties;

            foreach (var property in ourProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var propValue = property.GetValue(dto);
                    property.SetValue(this, propValue);
                }
            }

            //update base
            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public double? CenterLat { get; set; }
        public double? CenterLong { get; set; }
        public int? Priority { get; set; }
        public string ZoneColour { get; set; }
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; }
        public string TagNumber { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }
        public Guid? ParentPlaceId { get; set; }
        public string ParentPlaceName { get; set; }
        public int LeftBower { get; set; }
        public int RightBower { get; set; }
    }
}
