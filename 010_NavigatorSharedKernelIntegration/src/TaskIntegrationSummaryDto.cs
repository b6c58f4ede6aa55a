/*
 * Task summary record: identity and numbering, optional schedule links, timing, status text,
 * place, customer, contact person, assigned and completing users, reason, and auto-start and
 * auto-complete flags.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class TaskIntegrationSummaryDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public Guid? TaskScheduleId { get; set; }
        public string? TaskScheduleNo { get; set; }
        public string? TaskScheduleRunNo { get; set; }
        public string TaskNo { get; set; }
        public int Sequence { get; set; }
        public string? Notes { get; set; }
        /// <summary>
        /// DueDate, StartTime and EndTime are all optional, and nothing here checks their order.
        /// </summary>
        public DateTimeOffset? DueDate { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public string Status { get; set; }
        public PlaceIntegrationDto Place { get; set; }
        public CustomerIntegrationDto Customer { get; set; }
        public PersonIntegrationDto Contact { get; set; }
        /// <summary>
        /// AssignedToUser and CompletedByUser are declared nullable; Place, Customer and Contact
        /// are not, yet they still hold null until set.
        /// </summary>
        public UserIntegrationDto? AssignedToUser { get; set; }
        public UserIntegrationDto? CompletedByUser { get; set; }
        public ReasonIntegrationDto? Reason { get; set; }
        public bool AutoComplete { get; set; }
        public bool AutoStart { get; set; }
    }
}
