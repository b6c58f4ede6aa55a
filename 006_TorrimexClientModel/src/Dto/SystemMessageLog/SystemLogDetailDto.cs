/*
 * Log entry detail that adds the nullable LoggedById identifier.
 */
using System;

namespace Torrimex.Client.Model.Dto.SystemMessageLog
{
    public class SystemLogDetailDto : SystemLogSummaryDto
    {
        public Guid? LoggedById { get; set; }
    }
}
