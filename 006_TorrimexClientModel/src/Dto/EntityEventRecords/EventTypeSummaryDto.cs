/*
 * Summary of an event type that can be refreshed in place from another summary or detail. Both
 * update methods copy, by reflection, each readable and writable property declared directly on the
 * given type. UpdateFromDetail then calls UpdateFromSummary, which finishes by passing
 * updateVersion to UpdateEntityDtoBase.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Melvetor.Squid.Lite.Extensions;
using Newtonsoft.Json;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.EntityEventRecords
{
	public class EventTypeSummaryDto : EntityDtoBase
	{
		public string Name { get; set; }

		public string Description { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
		public EventTypeEntity EventScope { get; set; }

		public string ExternalReference { get; set; }

		public void UpdateFromSummary(EventTypeSummaryDto dto, bool updateVersion = false)
		{
			if (dto == null)
			{
				// A null source changes nothing, including the base entity fields.
				return;
			}

			var properties = typeof(EventTypeSummaryDto).GetTypeInfo().DeclaredProperties;

			foreach (var prop in properties)
			{
				if (prop.CanWrite && prop.CanRead)
				{
					var value = prop.GetValue(dto);

					prop.SetValue(this, value);

				}
			}
			this.UpdateEntityDtoBase(dto, updateVersion);
		}

		public void UpdateFromDetail(EventTypeDetailDto dto, bool updateVersion = false)
		{
			if (dto == null)
			{
				return;
			}

			var properties = typeof(EventTypeDetailDto).GetTypeInfo().DeclaredProperties;

			foreach (var prop in properties)
			{
                // Properties for which IsNonStringEnumerable returns true are not copied.
                if (prop.IsNonStringEnumerable())
                    continue;
				if (prop.CanWrite && prop.CanRead)
				{
					var value = prop.GetValue(dto);
					prop.SetValue(this, value);

				}
			}

			UpdateFromSummary(dto, updateVersion);
		}
    }
}
