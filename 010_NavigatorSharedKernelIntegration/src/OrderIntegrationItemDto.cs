/*
 * One item line of an order, with allocation and receipt flags and optional pick and pack sequence
 * numbers.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class OrderIntegrationItemDto
    {
        public bool IsAllocated { get; set; }
        public bool IsReceived { get; set; }
        public int? PickSequence { get; set; }
        public int? PackSequence { get; set; }
        public ItemIntegrationDto Item { get; set; }
    }
}
