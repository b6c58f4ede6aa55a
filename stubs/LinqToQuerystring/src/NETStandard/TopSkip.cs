// Stand-in for the LinqToQuerystring package (not served): the $top/$skip pair taken out of a
// query so that a count can be made before paging.
namespace LinqToQuerystring.NETStandard
{
    /// <summary>
    /// $top and $skip of an OData query; null when the query did not name them.
    /// </summary>
    public class TopSkip
    {
        /// <summary>
        /// How many records to take; null takes all.
        /// </summary>
        public int? Top { get; set; }

        /// <summary>
        /// How many records to pass over first; null passes none.
        /// </summary>
        public int? Skip { get; set; }
    }
}
