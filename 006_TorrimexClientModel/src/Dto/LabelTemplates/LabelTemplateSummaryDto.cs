/*
 * Label template summary: a Guid id plus name, description, type and friendly name as plain
 * strings.
 */
using System;

namespace Torrimex.Client.Model.Dto.LabelTemplates
{
    public class LabelTemplateSummaryDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string FriendlyName { get; set; }
    }
}
