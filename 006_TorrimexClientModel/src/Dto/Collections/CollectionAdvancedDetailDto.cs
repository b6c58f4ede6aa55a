/*
 * Collection summary plus its extended properties in the advanced read form.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CollectionAdvancedDetailDto : CollectionSummaryDto
    {
        public IList<ReadCollectionAdvancedExtendedPropertyDto> CollectionExtendedPropertyList { get; set; }
    }
}
