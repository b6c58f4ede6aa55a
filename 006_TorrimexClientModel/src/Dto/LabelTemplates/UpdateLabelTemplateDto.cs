/*
 * Carries a new name and description for the label template with this Id.
 */
using System;

namespace Torrimex.Client.Model.Dto.LabelTemplates
{
    public class UpdateLabelTemplateDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
