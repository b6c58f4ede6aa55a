/*
 * Update request for a task schedule; the copy constructor runs CopyProperties from a detail DTO,
 * then assigns each field explicitly and rebuilds the extended properties as write DTOs.
 */
using Torrimex.Client.Model.Dto.TaskSchedules;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.TaskSchedules
{
    public class UpdateTaskScheduleDto
    {
        public Guid Id { get; set; }
        public string ScheduleNo { get; set; }
        public string RunNo { get; set; }
        public string Description { get; set; }
        public DateTimeOffset? RunDate { get; set; }
        public Guid? AssignedToUserId { get; set; }
        public Guid? PlaceId { get; set; }
        public Guid? ReasonId { get; set; }
        public string Notes { get; set; }
        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }
        public bool AutoComplete { get; set; }
        /// <summary>
        /// AutoStart defaults to true; the copy constructor does not assign it explicitly, so it
        /// keeps whatever CopyProperties leaves.
        /// </summary>
        public bool AutoStart { get; set; } = true;
        public List<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();

        public UpdateTaskScheduleDto() { }

        public UpdateTaskScheduleDto(TaskScheduleDetailDto dto)
        {
            // The explicit assignments below run after CopyProperties, so their values win for
            // these fields; dto must not be null.
            this.CopyProperties(dto);
            Id = dto.Id;
            ScheduleNo = dto.ScheduleNo;
            RunNo = dto.RunNo;
            Description = dto.Description;
            RunDate = dto.RunDate;
            AssignedToUserId = dto.AssignedToUserId;
            PlaceId = dto.PlaceId;
            ReasonId = dto.ReasonId;
            Notes = dto.Notes;
            Attribute1 = dto.Attribute1;
            Attribute2 = dto.Attribute2;
            Attribute3 = dto.Attribute3;
            AutoComplete = dto.AutoComplete;
            // Each read extended property becomes a new write DTO with the same
            // ExtendedPropertyId, Value and OrderNo, so two entries in give two entries out.
            ExtendedProperties = dto.ExtendedProperties.Select(p => new GenericWriteExtendedPropertyDto
            {
                ExtendedPropertyId = p.ExtendedPropertyId,
                Value = p.Value,
                OrderNo = p.OrderNo
            }).ToList();
        }
    }
}
