/*
 * One tag entry on a service record, identified only by an optional tag number.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class ServiceRecordTagIntegrationDto
    {
        public string? TagNumber { get; set; }
    }
}
