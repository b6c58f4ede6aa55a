/*
 * Batch of item updates for one service record, identified by ServiceRecordId, built empty, from a
 * summary, or from detail items that are converted one by one through the
 * UpdateServiceRecordItemDto constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class UpdateServiceRecordItemsDto    
    {
        public Guid ServiceRecordId { get; set; }

        public List<UpdateServiceRecordItemDto> ServiceItems { get; set; } = new List<UpdateServiceRecordItemDto>();

        public UpdateServiceRecordItemsDto()
        {
        }

        public UpdateServiceRecordItemsDto(ServiceRecordSummaryDto dto)
        {
            ServiceRecordId = dto.Id;
        }

        public UpdateServiceRecordItemsDto(ServiceRecordSummaryDto dto, IEnumerable<ServiceRecordItemDetailDto> dtos)
        {
            ServiceRecordId = dto.Id;
            // An empty dtos gives an empty ServiceItems list, while a null dtos throws
            // ArgumentNullException from Select.
            ServiceItems = dtos.Select(x => new UpdateServiceRecordItemDto(x)).ToList();
        }

        /// <summary>
        /// Does the same conversion as the constructor above, but takes the record id directly
        /// instead of reading it from a summary.
        /// </summary>
        public UpdateServiceRecordItemsDto(Guid serviceRecordId, IEnumerable<ServiceRecordItemDetailDto> dtos)
        {
            ServiceRecordId = serviceRecordId;
            ServiceItems = dtos.Select(x => new UpdateServiceRecordItemDto(x)).ToList();
        }
    }
}
