/*
 * Event record for integration messages. It links one recorded event to its tag, agent, item,
 * person, place, collection and event type, with audit fields from the base class.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class EventRecordIntegrationDto : EntityIntegrationDtoBase
    {
        public Guid Id { get; set; }
        public string? Comments { get; set; }
        public string? ReferenceId { get; set; }
        public TagIntegrationDto Tag { get; set; }
        public AgentIntegrationDto Agent { get; set; }
        public DateTimeOffset RecordedOn { get; set; }
        public ItemIntegrationDto Item { get; set; }
        public PersonIntegrationDto Person { get; set; }
        public PlaceIntegrationDto Place { get; set; }
        /// <summary>
        /// Newtonsoft serializes this property under the name Collecton, spelled as it stands here.
        /// </summary>
        public CollectionIntegrationDto Collecton { get; set; }
        public EventTypeIntegrationDto EventType { get; set; }
    }
}
