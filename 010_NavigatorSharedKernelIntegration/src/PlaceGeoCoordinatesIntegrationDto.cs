/*
 * One coordinate point of a place, with SequenceNumber giving its position in the list.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class PlaceGeoCoordinatesIntegrationDto
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int SequenceNumber { get; set; }
    }
}
