/*
 * Service definition record: code, description, service type by id and name, the optional item and
 * sku it refers to, and extended properties that start as an empty list.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class ServiceMasterIntegrationDto
    {
        public Guid Id { get; set; }
        public string ServiceCode { get; set; }
        public string? Description { get; set; }
        public Guid ServiceTypeId { get; set; }
        public string ServiceTypeName { get; set; }
        public ItemIntegrationDto? Item { get; set; }
        public SkuIntegrationDto? Sku { get; set; }
        public IList<IntegrationExtendedProperty> ExtendedProperties { get; set; } =
            new List<IntegrationExtendedProperty>();
    }
}
