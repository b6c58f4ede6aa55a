/*
 * Pairs an item with its tag before and after a change.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class ItemTagChangeIntegrationDto
    {
        public ItemIntegrationDto Item { get; set; }
        public TagIntegrationDto OldTag { get; set; }
        public TagIntegrationDto NewTag { get; set; }
    }
}
