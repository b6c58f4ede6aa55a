/*
 * Request and result shapes for a bulk file upload. A FileUploadDto carries rows as
 * FileUploadEntityDto objects, plus the UniqueProperty and the operation to apply. Each row is a
 * list of property name and value pairs, each with an optional template field mapping. A
 * FileUploadResultDto returns an overall result and description, with entries that each hold a
 * UniqueProperty, a Response text and an optional result. Every collection starts as an empty
 * list.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.InboundIntegrations
{
	public class FileUploadDto
	{
		public IList<FileUploadEntityDto> Entities { get; set; }

		public string UniqueProperty { get; set; }

		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public FileUploadOperation FileUploadOperation { get; set; }

		public FileUploadDto()
		{
			Entities = new List<FileUploadEntityDto>();
		}
	}

	public class FileUploadEntityDto
	{
		public List<FileUploadEntityPropertyDto> EntityProperties { get; set; }

		public FileUploadEntityDto()
		{
			EntityProperties = new List<FileUploadEntityPropertyDto>();
		}
	}

	public class FileUploadEntityPropertyDto
	{
		public string PropertyName { get; set; }

		public string PropertyValue { get; set; }

		/// <summary>
		/// Not initialised, so it stays null unless set.
		/// </summary>
		public FileUploadEntityTemplateFieldDto TemplateField { get; set; }
	}

	public class FileUploadEntityTemplateFieldDto
	{
		public string MappedFieldName { get; set; }

		public string MappedFieldValue { get; set; }
	}

	public class FileUploadResultDto
	{
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public FileUploadResultType Result { get; set; }

		public string Description { get; set; }

		public IList<FileUploadResultEntityDto> ResultItems { get; set; }

		public FileUploadResultDto()
		{
			ResultItems = new List<FileUploadResultEntityDto>();
		}
	}

	public class FileUploadResultEntityDto
	{
		public string UniqueProperty { get; set; }

		public string Response { get; set; }

		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public FileUploadEntityResultType? Result { get; set; }
	}
}
