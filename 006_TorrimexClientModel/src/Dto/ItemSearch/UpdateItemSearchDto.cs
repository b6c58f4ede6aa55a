/*
 * Update request for an item search: the add fields plus the Id of the search being changed.
 */
using System;

namespace Torrimex.Client.Model.Dto.ItemSearch
{
    public class UpdateItemSearchDto : AddItemSearchDto
    {
        public Guid Id { get; set; }
    }
}
