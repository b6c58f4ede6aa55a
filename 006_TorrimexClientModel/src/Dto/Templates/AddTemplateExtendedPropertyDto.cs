/*
 * Links one extended property to a new template, with a required flag, a grouping label and an
 * order number.
 */
using System;

namespace Torrimex.Client.Model.Dto.Templates
{
    public class AddTemplateExtendedPropertyDto
    {
        public Guid ExtendedPropertyId { get; set; }
        public bool IsRequired { get; set; }
        public string Grouping { get; set; }
        public int OrderNo { get; set; }
    }
}
