/*
 * Summarises a collection: name, description, active flag, start date, an end date that may be
 * null, and the template's id and name.
 */
using System;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CollectionSummaryDto : EntityDtoBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; }
    }
}
