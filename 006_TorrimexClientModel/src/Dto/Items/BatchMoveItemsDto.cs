/*
 * Request and result shapes for moving many items: each request entry is an item place update, and
 * the result collects per-item failures keyed by an optional id or a tag number.
 */
using Torrimex.Client.Model.Responses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Items
{
    public class BatchMoveItemsDto
    {
        public List<UpdateItemPlaceExternalDto> Items { get; set; } = new List<UpdateItemPlaceExternalDto>();
    }

    public class BatchMoveItemsResultDto
    {
        /// <summary>
        /// Derived, not stored: true only when ItemsNotMoved is empty, and it needs that list to be
        /// non-null, as the constructor provides.
        /// </summary>
        public bool AllMoved
        {
            get
            {
                return !ItemsNotMoved.Any();
            }
        }

        public IList<ItemMoveErrorDto> ItemsNotMoved { get; set; }

        public BatchMoveItemsResultDto()
        {
            ItemsNotMoved = new List<ItemMoveErrorDto>();
        }

    }
    public class ItemMoveErrorDto
    {
        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }

        public List<CustomResponseMessage> ErrorMessages { get; set; } = new List<CustomResponseMessage>();

    }
}
