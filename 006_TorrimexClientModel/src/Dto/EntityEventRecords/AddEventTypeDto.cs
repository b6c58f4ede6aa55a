/*
 * Request body for creating an event type. EventScope is read and written through
 * TolerantStringEnumConverter instead of the default enum handling.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.EntityEventRecords
{
	public class AddEventTypeDto
	{
		public string Name { get; set; }

		public string Description { get; set; }

		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public EventTypeEntity EventScope { get; set; }

		public string ExternalReference { get; set; }
	}
}
