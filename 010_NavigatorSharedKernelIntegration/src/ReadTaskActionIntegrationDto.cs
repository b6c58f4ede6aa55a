/*
 * One action within a task, with code, description, sequence, action type by id and name, notes,
 * status text, an optional action id and an action name.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class ReadTaskActionIntegrationDto
    {
        public Guid Id { get; set; }

        public string ActionCode { get; set; }
        public string Description { get; set; }
        public int Sequence { get; set; }
        public Guid ActionTypeId { get; set; }
        public string ActionType { get; set; }
        public string? Notes { get; set; }
        public string Status { get; set; }
        public Guid? ActionId { get; set; }
        public string ActionName { get; set; }
    }
}
