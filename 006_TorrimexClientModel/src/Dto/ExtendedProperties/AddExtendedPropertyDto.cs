/*
 * Request body for creating an extended property. It holds a name, a description, an optional data
 * type and template kind, an optional reference template id, and a list of options that starts
 * empty.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ExtendedProperties
{
	public class AddExtendedPropertyDto
	{
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Both enums are nullable, so either may be omitted.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? DataType { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
		public TemplateFor? TemplateType { get; set; }

        public Guid? ReferenceTemplateId { get; set; }

        public IList<EpOptionsDto> EpOptions { get; set; }

		public AddExtendedPropertyDto()
		{
			EpOptions = new List<EpOptionsDto>();
		}
	}
}
