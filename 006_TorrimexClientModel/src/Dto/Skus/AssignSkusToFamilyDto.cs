/*
 * Pairs a list of SKU ids with one product family id, which may be null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class AssignSkusToFamilyDto
    {
        public Guid? ProductFamilyId { get; set; }
        public IList<Guid> SkuIds { get; set; }
    }
}
