/*
 * Item reference within a sku line: item and sku ids, plus optional name, asset number and tag
 * number.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class OrderSkuItemIntegrationDto
    {
        public string? Name { get; set; }
        public string? AssetNumber { get; set; }
        public string? TagNumber { get; set; }
        public Guid ItemId { get; set; }
        public Guid SkuId { get; set; }
    }
}
