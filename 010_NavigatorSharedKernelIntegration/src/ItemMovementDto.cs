namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    /// <summary>
    /// One item moved from one place to another, as carried with a collection item movement.
    /// </summary>
    public class ItemMovementDto
    {
        public Guid Id { get; set; }
        public ItemIntegrationDto Item { get; set; }
        public PlaceIntegrationDto OldPlace { get; set; }
        public PlaceIntegrationDto NewPlace { get; set; }
        public DateTimeOffset DateMoved { get; set; }
        public ReasonIntegrationDto? Reason { get; set; }
        public string? Comments { get; set; }
    }
}
