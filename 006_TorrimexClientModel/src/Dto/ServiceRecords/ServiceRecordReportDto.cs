/*
 * Flat reporting shape of a service record that stands alone rather than deriving from
 * EntityDtoBase, so it declares its own Id and audit fields. Linked records appear as pairs of id
 * and display text, Status is plain text instead of the ServiceRecordStatus enum, and extended
 * properties come in read form in a list that starts empty.
 */
using Torrimex.Client.Model.Dto.ServiceMasters;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class ServiceRecordReportDto    
    {
        public Guid Id { get; set; }
      
        public string ServiceNumber { get; set; }

        public Guid ServiceMasterId { get; set; }

        public string ServiceMasterCode { get; set; }

        public Guid? FromPlaceId { get; set; }

        public string FromPlaceName { get; set; }

        public Guid? ToPlaceId { get; set; }

        public string ToPlaceName { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// AdjustedQty and ManualQty are nullable and may hold no value, while RequestedQty and
        /// ScannedQty are plain ints that default to 0 when not set.
        /// </summary>
        public int? AdjustedQty { get; set; }

        public int? ManualQty { get; set; }

        public int RequestedQty { get; set; }

        public int ScannedQty { get; set; }

        public Guid? ReasonId { get; set; }

        public string ReasonDescription { get; set; }

        public string Status { get; set; }

        public DateTimeOffset? CompletedOn { get; set; }

        public string Attribute1 { get; set; }

        public string Attribute2 { get; set; }

        public string Attribute3 { get; set; }

        public DateTimeOffset? ScheduledDate { get; set; }

        public Guid ServiceTypeId { get; set; }

        public string ServiceTypeName { get; set; }

        public DateTimeOffset DateCreated { get; set; }

        /// <summary>
        /// The creator and last-modifier ids are nullable, each paired with a full name, while
        /// DateCreated and DateLastModified are not nullable.
        /// </summary>
        public Guid? CreatedByUserId { get; set; }

        public string CreatedByUserFullName { get; set; }

        public DateTimeOffset DateLastModified { get; set; }

        public Guid? LastModifiedByUserId { get; set; }

        public string LastModifiedByUserFullName { get; set; }
   
        public List<ReadServiceExtendedPropertyDto> ExtendedProperties { get; set; } = new List<ReadServiceExtendedPropertyDto>();
    }
}
