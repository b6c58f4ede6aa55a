/*
 * Holds only the Id of the service record to cancel, copied from a summary.
 */
using System;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class CancelServiceRecordDto
    {
        public Guid Id { get; set; }

        public CancelServiceRecordDto(ServiceRecordSummaryDto dto)
        {
            Id = dto.Id;
        }

    }
}
