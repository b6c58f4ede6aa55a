/*
 * Reports tag numbers found during a search, each with an optional found time. The constructor
 * starts the list empty, so a new instance can be filled without a null check.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ItemSearch
{
    public class ItemSearchFoundDto
    {
        public ItemSearchFoundDto()
        {
            TagNumbers = new List<ItemSearchFoundTagDto>();
        }

        public Guid SearchId { get; set; }
        public List<ItemSearchFoundTagDto> TagNumbers { get; set; }
    }

    public class ItemSearchFoundTagDto
    {
        public string TagNumber { get; set; }
        public DateTime? FoundOn { get; set; }
    }
}
