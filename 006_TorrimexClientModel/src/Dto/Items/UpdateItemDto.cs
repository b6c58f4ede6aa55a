/*
 * Builds the request to change an item, either empty or pre-filled from an ItemDetailDto, so a
 * caller edits only the fields it wants to change. It carries the item's id and EntityVersionNo
 * along with the editable fields and extended property values, but no tag list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Items
{
    /// <summary>
    /// Request to change an item's fields and extended property values; tags move through
    /// UpdateItemTagDto.
    /// </summary>
    public class UpdateItemDto
    {
        /// <summary>
        /// Quantity starts at 1 and the property list starts empty, the same defaults as
        /// AddItemDto.
        /// </summary>
        public UpdateItemDto()
        {
            Quantity = 1.0M;
            ItemExtendedPropertyList = new List<WriteItemExtendedPropertyDto>();
        }

        /// <summary>
        /// Starts from the item's current values, so fields left alone keep them.
        /// </summary>
        public UpdateItemDto(ItemDetailDto dto) : this()
        {
            // A null detail leaves the defaults set by the parameterless constructor.
            if (dto == null)
                return;

            Id = dto.Id;
            Name = dto.Name;
            Description = dto.Description;
            AssetNumber = dto.AssetNumber;
            SkuId = dto.SkuId;
            PlaceId = dto.PlaceId;
            AssignedPlaceId = dto.AssignedPlaceId;
            DepartmentId = dto.DepartmentId;
            PersonId = dto.PersonId;
            // The detail's ParentItemId becomes ParentId here; the names differ between the two
            // types.
            ParentId = dto.ParentItemId;
            Quantity = dto.Quantity;
            Multiplier = dto.Multiplier;
            UnitCost = dto.UnitCost;
            Latitude = dto.Latitude;
            Longitude = dto.Longitude;
            // Carries the version number the item had when it was read.
            EntityVersionNo = dto.EntityVersionNo;
            // Keeps only each property's ExtendedPropertyId and Value in a new list, so editing
            // this list never touches the detail's list; a null list in the detail gives an empty
            // one.
            ItemExtendedPropertyList = dto.ItemExtendedPropertyList?
                .Select(p => new WriteItemExtendedPropertyDto { ExtendedPropertyId = p.ExtendedPropertyId, Value = p.Value })
                .ToList() ?? new List<WriteItemExtendedPropertyDto>();
        }

        public Guid Id { get; set; }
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
        public long EntityVersionNo { get; set; }
        public IList<WriteItemExtendedPropertyDto> ItemExtendedPropertyList { get; set; }
    }
}
