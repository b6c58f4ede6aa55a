/*
 * Same shape as the extended property summary, with nothing added.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.ExtendedProperties
{
	public class ExtendedPropertyDetailDto : ExtendedPropertySummaryDto
	{
	}
}
