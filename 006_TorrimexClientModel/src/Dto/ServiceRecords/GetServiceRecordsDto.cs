/*
 * Requests service records by a list of ids, initially empty.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class GetServiceRecordsDto
    {
        public List<Guid> ServiceRecordIds { get; set; } = new List<Guid>();
    }
}
