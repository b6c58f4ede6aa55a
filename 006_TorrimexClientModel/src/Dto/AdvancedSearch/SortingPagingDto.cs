using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.AdvancedSearch
{
    /// <summary>
    /// The sorting and paging parameters for a custom (ad-hoc) query.
    /// </summary>
    public class SortingPagingDto
    {
        /// <summary>
        /// The sorting/ordering details.
        /// </summary>
        public IList<SortOrderDto> SortOrders { get; set; }

        /// <summary>
        /// The specific "chunk" (page) of the results that you want.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// The number of records per page.
        /// </summary>
        public int NumberRecords { get; set; }

        /// <summary>
        /// PageNumber and NumberRecords default to zero; the constructor sets only the sort list.
        /// </summary>
        public SortingPagingDto()
        {
            // An empty list means no explicit ordering is sent.
            SortOrders = new List<SortOrderDto>();
        }
    }
}
