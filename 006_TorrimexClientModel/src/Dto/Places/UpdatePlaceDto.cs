using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Places
{
    /// <summary>
    /// Request to change a place's fields and extended property values; tags move through
    /// UpdatePlaceTagDto.
    /// </summary>
    public class UpdatePlaceDto
    {
        public UpdatePlaceDto()
        {
            PlaceExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid TemplateId { get; set; }
        public Guid? ParentPlaceId { get; set; }
        public IList<WriteEntityExtendedPropertyDto> PlaceExtendedPropertyList { get; set; }
    }
}
