/*
 * Result of resolving a cycle count: the cycle count detail, item notifications and an optional
 * background task id.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.CycleCountDtos
{
    public class ResolveCycleCountResultDto
    {
        public Guid? BackgroundTaskId { get; set; }
        public CycleCountDetailDto CycleCountDto { get; set; }
        public IList<ItemNotificationDto> Notifications { get; set; }
    }
}
