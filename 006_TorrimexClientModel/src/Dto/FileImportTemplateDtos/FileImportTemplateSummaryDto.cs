/*
 * Summary of a file import template: its name, type and global flag, and the owner's id and full
 * name. TemplateType goes through TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
namespace Torrimex.Client.Model.Dto.FileImportTemplateDtos
{
    public class FileImportTemplateSummaryDto : EntityDtoBase
    {
        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ImportTemplateType TemplateType { get; set; }

        public bool IsGlobal { get; set; }

        public Guid OwnerId { get; set; }

        public string OwnerFullName {get; set; }
    }

}
