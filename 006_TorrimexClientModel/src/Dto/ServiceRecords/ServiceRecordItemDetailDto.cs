/*
 * Extends a service record item summary with extended properties and media, both starting empty
 * and both marked customisable, with media also under the ServiceRecordItem.Images key.
 */
using Torrimex.Client.Model.Internal;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class ServiceRecordItemDetailDto : ServiceRecordItemSummaryDto
    {
        [CustomisableProperty]
        public List<GenericReadExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericReadExtendedPropertyDto>();

        [CustomisableProperty]
        [CustomisableProperty("ServiceRecordItem.Images")]
        public List<ReadMediaDto> Media { get; set; } = new List<ReadMediaDto>();
    }
}
