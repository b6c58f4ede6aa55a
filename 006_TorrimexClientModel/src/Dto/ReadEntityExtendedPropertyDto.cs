using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto
{
    /// <summary>
    /// An extended property value of a place, person or collection, read back with its definition.
    /// Unlike the shared-kernel copy, the data type is the client's enum.
    /// </summary>
    public class ReadEntityExtendedPropertyDto : WriteEntityExtendedPropertyDto
    {
        public ReadEntityExtendedPropertyDto()
        {
            // Starts empty so a property with no options serialises as an empty list, not null.
            EpOptions = new List<EpOptionsDto>();
        }

        public override Guid Id { get; set; }
        public string TemplateType { get; set; }
        public string ExtendedPropertyName { get; set; }
        public string ExtendedPropertyDescription { get; set; }
        public bool TemplateExtendedPropertyIsRequired { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? ExtendedPropertyDataType { get; set; }

        public IList<EpOptionsDto> EpOptions { get; set; }
        public string Grouping { get; set; }
        public int OrderNo { get; set; }

        /// <summary>
        /// The owner ids are local keys only and never travel over the wire.
        /// </summary>
        [JsonIgnore]
        public Guid? CollectionDetailDtoId { get; set; }
        [JsonIgnore]
        public Guid? PlaceDetailDtoId { get; set; }
        [JsonIgnore]
        public Guid? PersonDetailDtoId { get; set; }
    }
}
