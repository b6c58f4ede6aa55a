/*
 * Abstract base that gives derived integration records creation and last-modification timestamps,
 * each paired with the user responsible.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public abstract class EntityIntegrationDtoBase
    {
        public DateTimeOffset DateCreated { get; set; }
        public UserIntegrationDto CreatedByUser { get; set; }
        public DateTimeOffset DateLastModified { get; set; }
        public UserIntegrationDto LastModifiedByUser { get; set; }
    }
}
