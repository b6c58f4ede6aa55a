/*
 * Service master detail that adds the linked item and SKU as summary objects and the extended
 * properties in read form, in a list that starts empty.
 */
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class ServiceMasterDetailDto: ServiceMasterSummaryDto
    {
        public ItemSummaryDto Item { get; set; }

        public SkuSummaryDto Sku { get; set; }

        public IList<GenericReadExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericReadExtendedPropertyDto>();
    }
}
