/*
 * Carries everything needed to create one item: its SKU and place, optional links to another
 * place, department, person and parent item, amounts, a position, and the tags and extended
 * property values to write with it.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Tags;

namespace Torrimex.Client.Model.Dto.Items
{
    /// <summary>
    /// Request to create an item of a SKU at a place, with its tags and extended property values.
    /// </summary>
    public class AddItemDto
    {
        /// <summary>
        /// Quantity starts at 1 and both lists start empty, so a caller can add tags or property
        /// values without creating the lists first.
        /// </summary>
        public AddItemDto()
        {
            Quantity = 1.0M;
            ItemTagList = new List<WriteTagDto>();
            ItemExtendedPropertyList = new List<WriteItemExtendedPropertyDto>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string AssetNumber { get; set; }
        public Guid SkuId { get; set; }
        public Guid PlaceId { get; set; }
        public Guid? AssignedPlaceId { get; set; }
        public Guid? DepartmentId { get; set; }
        public Guid? PersonId { get; set; }
        public Guid? ParentId { get; set; }
        public decimal Quantity { get; set; }
        public decimal? Multiplier { get; set; }
        public decimal? UnitCost { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public IList<WriteTagDto> ItemTagList { get; set; }
        public IList<WriteItemExtendedPropertyDto> ItemExtendedPropertyList { get; set; }
    }
}
