/*
 * Reason record with a code, description and scope. ReasonNumber has no storage of its own: it
 * reads and writes ReasonCode, so serialized output carries both names with one value, and input
 * under either name sets the code.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class ReasonIntegrationDto
    {
        public Guid Id { get; set; }
        public string ReasonCode { get; set; }
        public string? Description { get; set; }
        public string? Scope { get; set; }

        /// <summary>
        /// Maintained for backwards compatibility, use ReasonCode
        /// </summary>
        [Obsolete("Maintained for backwards compatibility, use ReasonCode")]
        public string? ReasonNumber { get => ReasonCode; set => ReasonCode = value; }
}
}
