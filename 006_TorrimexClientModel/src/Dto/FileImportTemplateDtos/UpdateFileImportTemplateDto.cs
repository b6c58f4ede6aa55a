/*
 * Request body that replaces the name, type, Metadata and global flag of the file import template
 * chosen by Id.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.FileImportTemplateDtos
{
	public class UpdateFileImportTemplateDto
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public ImportTemplateType TemplateType { get; set; }

		public string Metadata { get; set; }

		public bool IsGlobal { get; set; }
	}
}
