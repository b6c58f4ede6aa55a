/*
 * Names a service record to complete by its Id, with an optional completion time that stays null
 * unless a caller passes one; the constructors differ only in where the Id comes from.
 */
using System;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class CompleteServiceRecordDto
    {
        public Guid Id { get; set; }

        public DateTimeOffset? CompleteTime { get; set; }

        public CompleteServiceRecordDto()
        {
        }

        public CompleteServiceRecordDto(Guid id, DateTimeOffset? completeTime = null)
        {
            Id = id;
            CompleteTime = completeTime;
        }

        public CompleteServiceRecordDto(ServiceRecordSummaryDto dto, DateTimeOffset? completeTime = null)
        {
            Id = dto.Id;
            CompleteTime = completeTime;
        }
    }
}
