/*
 * Request to create a template for a target type, listing the extended properties it should
 * include.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Templates
{
    public class AddTemplateDto
    {
        public AddTemplateDto()
        {
            // Starts the list empty so callers can add entries without a null check.
            TemplateExtendedPropertyList = new List<AddTemplateExtendedPropertyDto>();
        }

        public string Name { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateFor? TemplateType { get; set; }
        public IList<AddTemplateExtendedPropertyDto> TemplateExtendedPropertyList { get; set; }
    }
}
