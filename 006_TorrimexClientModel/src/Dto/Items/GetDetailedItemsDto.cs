/*
 * Lookup request for detailed items by ids, tag numbers or both; each list starts empty.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Items
{
    public class GetDetailedItemsDto
    {
        public List<Guid> ItemIds { get; set; } = new List<Guid>();

        public List<string> TagNumbers { get; set; } = new List<string>();

    }
}
