/*
 * Lists the Ids of collections to fetch in detail; the list starts null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class GetDetailedCollectionsDto
    {
        public List<Guid> CollectionsIds { get; set; }
    }
}
