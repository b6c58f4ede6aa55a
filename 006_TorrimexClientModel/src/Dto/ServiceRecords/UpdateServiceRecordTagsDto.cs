/*
 * Tag changes for one service record: tags to add and tags to remove, each in a list that starts
 * empty, with the record Id copied from a summary when built from one.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class UpdateServiceRecordTagsDto    
    {
        public Guid Id { get; set; }

        public List<ServiceRecordTagDto> AddServiceTags { get; set; } = new List<ServiceRecordTagDto>();

        public List<ServiceRecordTagDto> RemoveServiceTags { get; set; } = new List<ServiceRecordTagDto>();

        public UpdateServiceRecordTagsDto()
        {}

        public UpdateServiceRecordTagsDto(ServiceRecordSummaryDto dto)
        {
            Id = dto.Id;
        }
    }
}
