/*
 * Collection record that also carries the item movement passed to its constructor.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class CollectionItemMovementIntegrationDto : CollectionIntegrationDto
    {
        /// <summary>
        /// The base constructor runs first, so ExtendedPropertyList is already an empty list here.
        /// </summary>
        public CollectionItemMovementIntegrationDto(ItemMovementDto itemMovementDto)
        {
            ItemMovementDto = itemMovementDto;
        }

        public ItemMovementDto ItemMovementDto { get; set; }
    }
}
