/*
 * Detail view of a system event subscription, adding no members to the summary it inherits.
 */
using Torrimex.Client.Model.Conversion;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.SystemEventSubscriptions
{
    public class SystemEventSubscriptionDetailDto : SystemEventSubscriptionSummaryDto
    {
    }
}
