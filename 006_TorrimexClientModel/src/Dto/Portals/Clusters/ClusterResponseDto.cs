/*
 * Reports the outcome of processing a cluster: a success flag, counts of item tags, person tags,
 * moved items, moved persons and event records, and an error message. The bool constructor sets
 * only IsSuccess.
 */
namespace Torrimex.Client.Model.Dto.Portals.Clusters
{
    public class ClusterResponseDto
    {
        public bool IsSuccess { get; set; }
        public int ItemTagCount { get; set; }
        public int MovedItemsCount { get; set; }
        public int PersonTagCount { get; set; }
        public int MovedPersonsCount { get; set; }
        public int EventRecordsCount { get; set; }
        public string ErrorMessage { get; set; }

        public ClusterResponseDto() { }

        public ClusterResponseDto(bool result)
        {
            IsSuccess = result;
        }
    }
}
