/*
 * Collection record for integration messages, carrying template details and extended properties;
 * the property list is created empty in the constructor.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class CollectionIntegrationDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public bool Active { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public Guid TemplateId { get; set; }
        /// <summary>
        /// null! only silences the nullable warning; TemplateName stays null until assigned.
        /// </summary>
        public string TemplateName { get; set; } = null!;
        public IList<IntegrationExtendedProperty> ExtendedPropertyList { get; set; }


        /// <summary>
        /// ExtendedPropertyList starts as an empty list, so callers can add to it without a null
        /// check.
        /// </summary>
        public CollectionIntegrationDto()
        {
            ExtendedPropertyList = new List<IntegrationExtendedProperty>();
        }
    }
}
