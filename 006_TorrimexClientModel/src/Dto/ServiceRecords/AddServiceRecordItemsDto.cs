/*
 * Batches new items for an existing service record; the summary constructor copies only the
 * record's Id and leaves ServiceItems as an empty list for the caller to fill.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class AddServiceRecordItemsDto
    {
        public Guid ServiceRecordId { get; set; }
        public List<AddServiceRecordItemDto> ServiceItems { get; set; } = new List<AddServiceRecordItemDto>();

        public AddServiceRecordItemsDto()
        {
        }

        public AddServiceRecordItemsDto(ServiceRecordSummaryDto dto)
        {
            ServiceRecordId = dto.Id;
        }
    }
}
