/*
 * Read model for one extended property value on an entity, with its template type, name,
 * description, data type, required flag, grouping and order number. EpOptions starts as an empty
 * list, so it is not null unless reassigned.
 */
using System;
using System.Collections.Generic;

namespace Navigator.SharedKernel.SharedDtos
{
    public class ReadEntityExtendedPropertyDto
    {
        public Guid Id { get; set; }

        public Guid ExtendedPropertyId { get; set; }

        public string TemplateType { get; set; }

        public string ExtendedPropertyName { get; set; }

        public string ExtendedPropertyDescription { get; set; }

        public bool TemplateExtendedPropertyIsRequired { get; set; }

        public string ExtendedPropertyDataType { get; set; }

        public string Value { get; set; }

        public IList<EpOptionsDto> EpOptions { get; set; }

        public string Grouping { get; set; }

        public int OrderNo { get; set; }

        public ReadEntityExtendedPropertyDto()
        {
            EpOptions = new List<EpOptionsDto>();
        }
    }
}
