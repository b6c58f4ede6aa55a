using System;

namespace Torrimex.Client.Model.Dto.CycleCountDtos
{
    /// <summary>
    /// A cycle count of a place: when it ran and how many items it found.
    /// </summary>
    public class CycleCountSummaryDto : EntityDtoBase
    {
        public string Name { get; set; }
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public DateTimeOffset? StartedOn { get; set; }
        public DateTimeOffset? CompletedOn { get; set; }
        public int PresentCount { get; set; }
        public int MovedCount { get; set; }
        public int CreatedCount { get; set; }
    }
}
