/*
 * Request to delete items by id with free-text comments; ItemIds starts as an empty list, not
 * null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Items
{
    public class BatchDeleteItemsDto
    {
        public List<Guid> ItemIds { get; set; }

        public string Comments { get; set; }

        public BatchDeleteItemsDto()
        {
            ItemIds = new List<Guid>();
        }
    }
}
