/*
 * Request and result shapes for creating many items in one call: the request holds item
 * definitions, and the result lists each item that failed with its name, asset and tag numbers and
 * messages.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Items
{
    public class BatchCreateItemsDto
    {
        public List<AddItemDto> Items { get; set; } = new List<AddItemDto>();

    }

    public class BatchCreateItemsResultDto
    {
        /// <summary>
        /// True exactly when no failures were recorded; Any() needs ItemsNotCreated to be non-null,
        /// which the constructor sets up.
        /// </summary>
        public bool AllCreated
        {
            get
            {
                return !ItemsNotCreated.Any();
            }
        }
        public IList<ItemCreateErrorDto> ItemsNotCreated { get; set; }

        public BatchCreateItemsResultDto()
        {
            ItemsNotCreated = new List<ItemCreateErrorDto>();
        }
    }

    public class ItemCreateErrorDto
    {
        public string Name { get; set; }
        public string AssetNumber { get; set; }
        public string TagNumber { get; set; }

        public List<CustomResponseMessage> ErrorMessages { get; set; } = new List<CustomResponseMessage>();
    }
}
