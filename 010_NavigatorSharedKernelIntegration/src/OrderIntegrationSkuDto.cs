/*
 * One sku line of an order: required, allocated and received counts as doubles, the allocated and
 * received items, and extended properties paired with operators.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class OrderIntegrationSkuDto
    {
        public SkuIntegrationDto Sku { get; set; }
        public IList<OrderSkuItemIntegrationDto> AllocatedItems { get; set; }
        public IList<OrderSkuItemIntegrationDto> ReceivedItems { get; set; }
        public IList<OrderIntegrationSkuExtendedPropertyDto> OrderSkuExtendedProperties { get; set; }
        public double RequiredCount { get; set; }
        public int? PickSequence { get; set; }
        public int? PackSequence { get; set; }
        public double AllocatedCount { get; set; }
        public double ReceivedCount { get; set; }

        /// <summary>
        /// Only OrderSkuExtendedProperties starts empty; AllocatedItems and ReceivedItems stay null
        /// until assigned.
        /// </summary>
        public OrderIntegrationSkuDto()
        {
            OrderSkuExtendedProperties = new List<OrderIntegrationSkuExtendedPropertyDto>();
        }
    }
}
