/*
 * Pairs an extended property with an Operator string for one order sku line.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class OrderIntegrationSkuExtendedPropertyDto
    {
        public Guid Id { get; set; }
        public string Operator { get; set; }
        public IntegrationExtendedProperty ExtendedProperty { get; set; }
    }
}
