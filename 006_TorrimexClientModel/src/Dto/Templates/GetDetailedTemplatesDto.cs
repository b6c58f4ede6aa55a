/*
 * Asks for full template details by id; the list is null until set.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Templates
{
    public class GetDetailedTemplatesDto
    {
        public List<Guid> TemplateIds { get; set; }
    }
}
