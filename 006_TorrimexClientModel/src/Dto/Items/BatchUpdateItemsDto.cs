/*
 * Request and result shapes for updating many items: the request holds update entries, and the
 * result collects per-item failures keyed by an optional id or a tag number.
 */
using Torrimex.Client.Model.Responses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Items
{
    public class BatchUpdateItemsDto
    {
        public List<UpdateItemDto> Items { get; set; } = new List<UpdateItemDto>();

    }

    public class BatchUpdateItemsResultDto
    {
        /// <summary>
        /// Derived, not stored: true only when ItemsNotUpdated is empty, and it needs that list to
        /// be non-null, as the constructor provides.
        /// </summary>
        public bool AllUpdated
        {
            get
            {
                return !ItemsNotUpdated.Any();
            }
        }
        public IList<ItemUpdateErrorDto> ItemsNotUpdated { get; set; }

        public BatchUpdateItemsResultDto()
        {
            ItemsNotUpdated = new List<ItemUpdateErrorDto>();
        }
    }

    public class ItemUpdateErrorDto
    {
        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }

        public List<CustomResponseMessage> ErrorMessages { get; set; } = new List<CustomResponseMessage>();

    }
}
