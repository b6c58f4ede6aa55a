namespace Torrimex.Client.Model.Query
{
    /// <summary>
    /// Fixed settings of the queries the client sends.
    /// </summary>
    public static class QueryConstant
    {
        /// <summary>
        /// When true, an offline sync asks only for records changed since the last sync.
        /// </summary>
        public const bool SEARCH_ABOVE_THIS_MODIFIED_DATE = true;

        /// <summary>
        /// Query parameter carrying the last sync time in Unix milliseconds.
        /// </summary>
        public const string FILTER_LAST_SYNC_DATE = "lastSyncDate";

        /// <summary>
        /// Page size of a query that sets none.
        /// </summary>
        public const int DEFAULT_TAKE = 100;
    }
}
