/*
 * Carries the SKU ids to fetch in detail; the list starts null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class GetDetailedSkusDto
    {
        public List<Guid> SkuIds { get; set; }
    }
}
