/*
 * Tag record with an id, a tag number and a tag type. TagType travels as its enum member name
 * through StringEnumConverter.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class TagIntegrationDto
    {
        public Guid Id { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TagType TagType { get; set; }
        public string TagNumber { get; set; }
    }
}
