/*
 * Flattens one service record item and its parent record into a single report row: the item's
 * audit fields, the record's number, master, places, reason, status and dates, the item's full
 * detail, and two separate extended property lists.
 */
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.ServiceMasters;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class ServiceRecordItemReportDto
    {
        public Guid Id { get; set; }
        public DateTimeOffset DateCreated { get; set; }
        public Guid? CreatedByUserId { get; set; }
        public string CreatedByUserFullName { get; set; }
        public DateTimeOffset DateLastModified { get; set; }
        public Guid? LastModifiedByUserId { get; set; }
        public string LastModifiedByUserFullName { get; set; }
        /// <summary>
        /// Notes and Attribute1 to Attribute3 belong to the item row; the record's own notes and
        /// attributes are kept apart under the ServiceRecord prefix further down.
        /// </summary>
        public string Notes { get; set; }
        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }
        public string ServiceNumber { get; set; }
        public Guid ServiceMasterId { get; set; }
        public string ServiceMasterCode { get; set; }
        /// <summary>
        /// Places and reason come as an id with its display text beside it; these ids are nullable,
        /// unlike ServiceMasterId and ServiceTypeId.
        /// </summary>
        public Guid? FromPlaceId { get; set; }
        public string FromPlaceName { get; set; }
        public Guid? ToPlaceId { get; set; }
        public string ToPlaceName { get; set; }
        public string ServiceRecordNotes { get; set; }
        public Guid? ReasonId { get; set; }
        public string ReasonDescription { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Both dates are nullable, so a row can stand for a record that is not yet completed or
        /// has no schedule.
        /// </summary>
        public DateTimeOffset? CompletedOn { get; set; }
        public DateTimeOffset? ScheduledDate { get; set; }
        public string ServiceRecordAttribute1 { get; set; }
        public string ServiceRecordAttribute2 { get; set; }
        public string ServiceRecordAttribute3 { get; set; }
        public Guid ServiceTypeId { get; set; }
        public string ServiceTypeName { get; set; }
        public ItemDetailDto Item { get; set; }
        /// <summary>
        /// Item-level and record-level extended properties stay in separate lists, both starting
        /// empty.
        /// </summary>
        public List<ReadServiceExtendedPropertyDto> ServiceRecordItemExtendedProperties { get; set; } = new List<ReadServiceExtendedPropertyDto>();
        public List<ReadServiceExtendedPropertyDto> ServiceRecordExtendedProperties { get; set; } = new List<ReadServiceExtendedPropertyDto>();
    }
}
