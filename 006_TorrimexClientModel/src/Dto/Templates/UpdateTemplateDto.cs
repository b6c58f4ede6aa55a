/*
 * Update request for a template, built either empty or from a TemplateDetailDto; each extended
 * property is cut down to the four fields an AddTemplateExtendedPropertyDto carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Templates
{
    public class UpdateTemplateDto
    {
        public UpdateTemplateDto()
        {
            TemplateExtendedPropertyList = new List<AddTemplateExtendedPropertyDto>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }

        public IList<AddTemplateExtendedPropertyDto> TemplateExtendedPropertyList { get; set; }

        public UpdateTemplateDto(TemplateDetailDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            // Projects every entry whatever its DbState, including ones marked Deleted; a null
            // list throws.
            TemplateExtendedPropertyList = dto.TemplateExtendedPropertyList.Select(p => new AddTemplateExtendedPropertyDto()
            {
                ExtendedPropertyId = p.ExtendedPropertyId,
                Grouping = p.Grouping,
                IsRequired = p.TemplateExtendedPropertyIsRequired,
                OrderNo = p.OrderNo,
            }).ToList();
        }
    }
}
