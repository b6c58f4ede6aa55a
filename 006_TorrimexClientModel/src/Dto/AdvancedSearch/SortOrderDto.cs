using Torrimex.Client.Model.Conversion;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.AdvancedSearch
{
    /// <summary>
    /// Sorting/ordering specification for ad-hoc queries.
    /// </summary>
    public class SortOrderDto
    {
        /// <summary>
        /// The database column/field.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// The desired sorting order.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SortOrder ColumnOrder { get; set; }

        /// <summary>
        /// A database mapping.
        /// </summary>
        public string SortMapping { get; set; }

        /// <summary>
        /// Types of sort order/direction.
        /// </summary>
        public enum SortOrder
        {
            /// <summary>
            /// Sort in ascending order (eg. 'A' through 'Z'; 1 through 300).
            /// </summary>
            Ascending,
            /// <summary>
            /// Sort in descending order (eg. 'Z' through 'A'; 300 through 1).
            /// </summary>
            Descending,
            /// <summary>
            /// Short names the offline queries use.
            /// </summary>
            Asc = Ascending,
            Desc = Descending
        }
    }
}
