/*
 * One service record: its service master, optional from and to places, quantities, reason, status
 * and completion time, plus extended properties, service items and service tags.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class ServiceRecordIntegrationDto
    {
        public Guid Id { get; set; }
        public ServiceMasterIntegrationDto ServiceMaster { get; set; }
        public PlaceIntegrationDto? FromPlace { get; set; }
        public PlaceIntegrationDto? ToPlace { get; set; }
        public string? Notes { get; set; }
        /// <summary>
        /// AdjustedQty and ManualQty are optional; RequestedQty and ScannedQty are required
        /// integers.
        /// </summary>
        public int? AdjustedQty { get; set; }
        public int? ManualQty { get; set; }
        public int RequestedQty { get; set; }
        public int ScannedQty { get; set; }
        public ReasonIntegrationDto? Reason { get; set; }
        public string Status { get; set; }
        public DateTimeOffset? CompletedOn { get; set; }
        /// <summary>
        /// MoveItemsOnComplete is a flag passed on to the receiver; nothing in this type acts on
        /// it.
        /// </summary>
        public bool MoveItemsOnComplete { get; set; }
        /// <summary>
        /// Attribute1 to Attribute3 are optional free-text strings.
        /// </summary>
        public string? Attribute1 { get; set; }
        public string? Attribute2 { get; set; }
        public string? Attribute3 { get; set; }
        /// <summary>
        /// All three collections start empty, so a record serializes them as empty arrays instead
        /// of null.
        /// </summary>
        public IList<IntegrationExtendedProperty> ExtendedProperties { get; set; } =
            new List<IntegrationExtendedProperty>();

        public List<ServiceRecordItemIntegrationDto> ServiceItems { get; set; } =
            new List<ServiceRecordItemIntegrationDto>();

        public List<ServiceRecordTagIntegrationDto> ServiceTags { get; set; } =
            new List<ServiceRecordTagIntegrationDto>();
    }
}
