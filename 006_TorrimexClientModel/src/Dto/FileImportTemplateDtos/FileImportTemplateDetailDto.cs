/*
 * Import template summary plus its Metadata string.
 */
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.FileImportTemplateDtos
{
	public class FileImportTemplateDetailDto : FileImportTemplateSummaryDto
	{
		public string Metadata { get; set; }
	}

}
