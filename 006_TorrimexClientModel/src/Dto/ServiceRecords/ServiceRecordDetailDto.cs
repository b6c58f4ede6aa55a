/*
 * Extends the service record summary with its service master, extended properties, media, item
 * summaries and tags; every list starts empty, while ServiceMaster stays null until set.
 */
using Torrimex.Client.Model.Dto.ServiceMasters;
using Torrimex.Client.Model.Internal;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class ServiceRecordDetailDto : ServiceRecordSummaryDto
    {
        public ServiceMasterSummaryDto ServiceMaster { get; set; }

        [CustomisableProperty]
        public List<GenericReadExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericReadExtendedPropertyDto>();

        /// <summary>
        /// Media carries the attribute twice, once bare and once with the ServiceRecord.Images key.
        /// </summary>
        [CustomisableProperty]
        [CustomisableProperty("ServiceRecord.Images")]
        public List<ReadMediaDto> Media { get; set; } = new List<ReadMediaDto>();

        public List<ServiceRecordItemSummaryDto> ServiceItems { get; set; } = new List<ServiceRecordItemSummaryDto>();

        public List<ServiceRecordTagDto> ServiceTags { get; set; } = new List<ServiceRecordTagDto>();
    }
}
