/*
 * Request body for editing a service record, either built empty or copied from a
 * ServiceRecordDetailDto. It holds only the editable fields, so ScannedQty, Status and CompletedOn
 * are not part of it, and linked records are sent by id only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class UpdateServiceRecordDto
    {
        public Guid Id { get; set; }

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

        public DateTimeOffset? ScheduledDate { get; set; }

        /// <summary>
        /// Virtual, so a derived class may override it; it starts as an empty list, so
        /// serialization sends [] rather than null.
        /// </summary>
        public virtual List<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();

        public UpdateServiceRecordDto()
        {
        }

        /// <summary>
        /// A null dto throws NullReferenceException, and every scalar is copied as it is, including
        /// the nullable quantities and the scheduled date.
        /// </summary>
        public UpdateServiceRecordDto(ServiceRecordDetailDto dto)
        {
            Id = dto.Id;
            ServiceNumber = dto.ServiceNumber;
            ServiceMasterId = dto.ServiceMasterId;
            FromPlaceId = dto.FromPlaceId;
            ToPlaceId = dto.ToPlaceId;
            Notes = dto.Notes;
            AdjustedQty = dto.AdjustedQty;
            ManualQty = dto.ManualQty;
            RequestedQty = dto.RequestedQty;
            ReasonId = dto.ReasonId;
            MoveItemsOnComplete = dto.MoveItemsOnComplete;
            Attribute1 = dto.Attribute1;
            Attribute2 = dto.Attribute2;
            Attribute3 = dto.Attribute3;
            ScheduledDate = dto.ScheduledDate;
            // Extended properties are rebuilt as new write-form objects holding only id, value and
            // order, in a new list, so editing them does not change the detail.
            ExtendedProperties = dto.ExtendedProperties.Select(p => new GenericWriteExtendedPropertyDto
            {
                ExtendedPropertyId = p.ExtendedPropertyId,
                Value = p.Value,
                OrderNo = p.OrderNo
            }).ToList();
        }
    }
}
