/*
 * Request that carries a list of tags to write for one item, identified by Id.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Tags;

namespace Torrimex.Client.Model.Dto.Items
{
    public class UpdateItemTagDto
    {
        public UpdateItemTagDto()
        {
            ItemTagList = new List<WriteTagDto>();
        }

        public Guid Id { get; set; }
        public IList<WriteTagDto> ItemTagList { get; set; }

        /// <summary>
        /// Copies only Id; ItemTagList stays the empty list created by the constructor.
        /// </summary>
        public static UpdateItemTagDto FromItemDetail(ItemDetailDto detail)
        {
            return new UpdateItemTagDto { Id = detail.Id };
        }
    }
}
