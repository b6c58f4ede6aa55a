/*
 * Carries a required place id, an optional SKU group id and a SKU id list that starts null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Items
{
    public class ClearItemStateDto
    {
        public Guid PlaceId { get; set; }
        public Guid? SkuGroupId { get; set; }
        public IList<Guid> CustomSkuList { get; set; }
    }
}
