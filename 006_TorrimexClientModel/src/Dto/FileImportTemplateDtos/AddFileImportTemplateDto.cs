/*
 * Request body for creating a file import template: a name, a template type, a Metadata string and
 * whether it is global.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.FileImportTemplateDtos
{
    public class AddFileImportTemplateDto
    {
        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ImportTemplateType TemplateType { get; set; }

        public string Metadata { get; set; }

        public bool IsGlobal { get; set; }

    }


}
