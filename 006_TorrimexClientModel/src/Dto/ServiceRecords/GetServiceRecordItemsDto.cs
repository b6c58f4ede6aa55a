/*
 * Requests service record items by a list of ids that starts empty.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class GetServiceRecordItemsDto
    {
        public List<Guid> ServiceRecordItemIds { get; set; } = new List<Guid>();
    }
}
