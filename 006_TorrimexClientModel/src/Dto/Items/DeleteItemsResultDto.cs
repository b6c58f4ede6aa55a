/*
 * Result of a delete request, listing items not deleted with an error code and optional item
 * state, both handled by TolerantStringEnumConverter.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Items
{
    public class DeleteItemsResultDto
    {
        public bool AllDeleted
        {
            get
            {
                // Unlike the other batch results, a null list also counts as success, so
                // AllDeleted stays true even if ItemsNotDeleted is set to null.
                return ItemsNotDeleted == null || ItemsNotDeleted.Count == 0;
            }
        }

        public IList<ItemDeleteErrorDto> ItemsNotDeleted { get; set; }

        public DeleteItemsResultDto()
        {
            ItemsNotDeleted = new List<ItemDeleteErrorDto>();
        }
    }

    public class ItemDeleteErrorDto
    {
        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public ItemDeleteError ItemDeleteError { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public Navigator.SharedKernel.Enums.ItemStateType? ItemState { get; set; }
    }
}
