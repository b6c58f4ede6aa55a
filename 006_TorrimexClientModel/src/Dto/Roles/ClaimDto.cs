/*
 * One role claim: a nullable NavigatorModule, converted by TolerantStringEnumConverter, paired
 * with an integer permission value.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Roles
{
    public class ClaimDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public NavigatorModule? ModuleName { get; set; }

        public int Permission { get; set; }

    }
}
