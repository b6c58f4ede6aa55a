/*
 * Read-side extended property value that adds the property's name, data type and options to the
 * write shape it derives from.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto
{
    public class GenericReadExtendedPropertyDto : GenericWriteExtendedPropertyDto
    {
        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? DataType { get; set; }
        public List<EpOptionsDto> EpOptions { get; set; } = new List<EpOptionsDto>();

        public GenericReadExtendedPropertyDto()
        {
            
        }

        /// <summary>
        /// The base constructor first sets ExtendedPropertyId from dto.Id. EpOptions then takes
        /// dto's list reference, replacing the default empty list.
        /// </summary>
        public GenericReadExtendedPropertyDto(ExtendedPropertyDetailDto dto) : base(dto)
        {
            EpOptions = dto.EpOptions;
            DataType = dto.DataType;
            Name = dto.Name;
        }
    }
}
