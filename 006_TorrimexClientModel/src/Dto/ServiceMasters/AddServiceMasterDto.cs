/*
 * Request body for creating a service master: a code, a description, a required service type id,
 * optional item and SKU ids, and extended property values in a list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class AddServiceMasterDto
    {
        public string ServiceCode { get; set; }

        public string Description { get; set; }

        public Guid ServiceTypeId { get; set; }

        public Guid? ItemId { get; set; }

        public Guid? SkuId { get; set; }

        public IList<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();
    }
}
