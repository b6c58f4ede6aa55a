/*
 * Batches item removals for one service record; the summary constructor copies only the record's
 * Id and leaves ServiceItems as an empty list to fill.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class DeleteServiceRecordItemsDto
    {
        public Guid ServiceRecordId { get; set; }
        public List<DeleteServiceRecordItemDto> ServiceItems { get; set; } = new List<DeleteServiceRecordItemDto>();

        public DeleteServiceRecordItemsDto()
        {
        }

        public DeleteServiceRecordItemsDto(ServiceRecordSummaryDto dto)
        {
            ServiceRecordId = dto.Id;
        }
    }
}
