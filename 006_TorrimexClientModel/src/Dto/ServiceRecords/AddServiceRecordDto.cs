/*
 * Carries what a client sends to create one service record: the service master, optional from and
 * to places, requested and optional adjusted or manual quantities, a reason, free attributes, a
 * schedule date, and nested lists of items, tags and extended properties.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    /// <summary>
    /// Base add service
    /// </summary>
    public class AddServiceRecordDto
    {
        public string ServiceNumber { get; set; }
        public Guid ServiceMasterId { get; set; }
        public Guid? FromPlaceId { get; set; }
        public Guid? ToPlaceId { get; set; }
        public string Notes { get; set; }
        public int? AdjustedQty { get; set; }
        public int? ManualQty { get; set; }
        public int RequestedQty { get; set; }
        public Guid? ReasonId { get; set; }

        public bool MoveItemsOnComplete { get; set; }

        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }

        /// <summary>
        /// These three lists start empty rather than null, so callers can add to them straight
        /// after construction.
        /// </summary>
        public List<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();

        public List<AddServiceRecordItemDto> ServiceItems { get; set; } = new List<AddServiceRecordItemDto>();

        public List<ServiceRecordTagDto> ServiceTags { get; set; } = new List<ServiceRecordTagDto>();
        public DateTimeOffset? ScheduledDate { get; set; }

    }
}
