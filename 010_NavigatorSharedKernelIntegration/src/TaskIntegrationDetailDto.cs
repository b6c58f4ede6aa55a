/*
 * Task summary extended with the task's action list and extended properties, both starting as
 * empty lists.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class TaskIntegrationDetailDto : TaskIntegrationSummaryDto
    {
        public IList<ReadTaskActionIntegrationDto> TaskActions { get; set; } =
            new List<ReadTaskActionIntegrationDto>();

        public IList<IntegrationExtendedProperty> ExtendedProperties { get; set; } =
            new List<IntegrationExtendedProperty>();
    }
}
