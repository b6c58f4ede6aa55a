/*
 * Describes a place for lists: name, centre point, priority and zone colour, template, tag,
 * parent, bower values, and thumbnail details. The copy constructor duplicates another summary
 * through reflection on top of the base copy.
 */
using System;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Places
{
    /// <summary>
    /// A place in the place tree; LeftBower and RightBower bound its subtree.
    /// </summary>
    public class PlaceSummaryDto : EntityDtoBase
    {
        public PlaceSummaryDto()
        {
        }

        public PlaceSummaryDto(PlaceSummaryDto dto) : base(dto)
        {
            if (dto == null)
                return;

            // Only read-write properties declared on this class are copied, and each value is
            // assigned as is.
            foreach (var property in typeof(PlaceSummaryDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }
        }

        public string Name { get; set; }
        public double? CenterLat { get; set; }
        public double? CenterLong { get; set; }
        public int? Priority { get; set; }
        public string ZoneColour { get; set; }
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; }
        public string TagNumber { get; set; }

        /// <summary>
        /// Nullable and read and written through TolerantStringEnumConverter, so a place may have
        /// no tag type.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }

        public Guid? ParentPlaceId { get; set; }
        public string ParentPlaceName { get; set; }
        /// <summary>
        /// Unlike the order's copies of these values, both are plain ints here and always present.
        /// </summary>
        public int LeftBower { get; set; }
        public int RightBower { get; set; }
        public string Thumbnail { get; set; }
        public string MediaFriendlyName { get; set; }
    }
}
