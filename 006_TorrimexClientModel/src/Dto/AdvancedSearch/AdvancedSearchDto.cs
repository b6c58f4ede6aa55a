namespace Torrimex.Client.Model.Dto.AdvancedSearch
{
    /// <summary>
    /// A custom search DTO for generating ad-hoc reports.
    /// </summary>
    public class AdvancedSearchDto
    {
        /// <summary>
        /// The nested query conditions and information.
        /// </summary>
        public CustomDetailedQueryDto CustomQuery { get; set; }

        /// <summary>
        /// Sorting and paging (pagination) options for the query.
        /// </summary>
        public SortingPagingDto CustomPagingSorting { get; set; }

        /// <summary>
        /// Only CustomQuery is created; CustomPagingSorting stays null until a caller sets it.
        /// </summary>
        public AdvancedSearchDto()
        {
            CustomQuery = new CustomDetailedQueryDto();
        }
    }
}
