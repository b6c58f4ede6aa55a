/*
 * Customer record for integration messages. Among its strings only Code is declared non-nullable,
 * and audit fields come from the base class.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class CustomerIntegrationDto : EntityIntegrationDtoBase
    {
        public Guid Id { get; set; }
        public string? Company { get; set; }
        public string? ContactName { get; set; }
        public string? ContactNumber { get; set; }
        public string Code { get; set; }
        public string? StreetAddress { get; set; }
        public string? Notes { get; set; }
    }
}
