/*
 * Carries what is needed to create a place from a template, with an optional parent, its tags and
 * extended property values.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Tags;

namespace Torrimex.Client.Model.Dto.Places
{
    /// <summary>
    /// Request to create a place under an optional parent.
    /// </summary>
    public class AddPlaceDto
    {
        /// <summary>
        /// Both lists start empty, so tags and values can be added without creating the lists
        /// first.
        /// </summary>
        public AddPlaceDto()
        {
            PlaceTagList = new List<WriteTagDto>();
            PlaceExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public Guid TemplateId { get; set; }
        public Guid? ParentPlaceId { get; set; }
        public IList<WriteTagDto> PlaceTagList { get; set; }
        public IList<WriteEntityExtendedPropertyDto> PlaceExtendedPropertyList { get; set; }
    }
}
