/*
 * Tag detail whose three linked detail identifiers are left out of JSON by JsonIgnore, and which
 * overrides the base Id.
 */
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Tags
{
    public class TagDetailDto : WriteTagDto
    {
        [JsonIgnore]
        public Guid? ItemDetailDtoId { get; set; }
        [JsonIgnore]
        public Guid? PersonDetailDtoId { get; set; }
        [JsonIgnore]
        public Guid? PlaceDetailDtoId { get; set; }

        public override Guid Id { get; set; }
    }
}
