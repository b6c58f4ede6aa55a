/*
 * One item entry on a service record, with its own notes, three optional attributes, and extended
 * properties that start as an empty list.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class ServiceRecordItemIntegrationDto
    {
        public Guid Id { get; set; }
        public ItemIntegrationDto? Item { get; set; }

        public string? Notes { get; set; }

        public string? Attribute1 { get; set; }

        public string? Attribute2 { get; set; }

        public string? Attribute3 { get; set; }
        public IList<IntegrationExtendedProperty> ExtendedProperties { get; set; } =
            new List<IntegrationExtendedProperty>();
    }
}
