using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.EntityEventRecords
{
	/// <summary>
	/// Declares no members, so UpdateFromDetail finds no properties of its own to copy.
	/// </summary>
	public class EventTypeDetailDto : EventTypeSummaryDto
	{

	}
}
