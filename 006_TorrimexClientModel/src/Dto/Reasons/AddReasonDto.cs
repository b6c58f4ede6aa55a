/*
 * Carries the fields for creating a reason: a code, a description and a ReasonScope enum value
 * that is read and written through TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Reasons
{
    public class AddReasonDto
    {
        public string ReasonCode { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ReasonScope Scope { get; set; }

        public string Description { get; set; }
    }
}
