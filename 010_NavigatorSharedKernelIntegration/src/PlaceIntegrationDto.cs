/*
 * Place record for integration messages: codes, centre point, parent place by id and name,
 * template, tags, extended properties and a list of geo coordinates.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class PlaceIntegrationDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string? PlaceCode { get; set; }
        public string? Description { get; set; }
        public double? CenterLat { get; set; }
        public double? CenterLong { get; set; }
        public string? Gln { get; set; }

        public string? ParentPlaceName { get; set; }
        public Guid? ParentPlaceId { get; set; }
        /// <summary>
        /// LeftBower and RightBower are integers carried as given, the same pair that
        /// DepartmentIntegrationDto has.
        /// </summary>
        public int LeftBower { get; set; }
        public int RightBower { get; set; }
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; } = null!;
        public IList<TagIntegrationDto> TagList { get; set; }
        public IList<IntegrationExtendedProperty> ExtendedPropertyList { get; set; }
        public IList<PlaceGeoCoordinatesIntegrationDto> GeoCoordinatesList { get; set; }


        /// <summary>
        /// All three lists start empty, so consumers can iterate them without null checks.
        /// </summary>
        public PlaceIntegrationDto()
        {
            TagList = new List<TagIntegrationDto>();
            ExtendedPropertyList = new List<IntegrationExtendedProperty>();
            GeoCoordinatesList = new List<PlaceGeoCoordinatesIntegrationDto>();
        }
    }
}
