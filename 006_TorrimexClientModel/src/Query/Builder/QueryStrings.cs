namespace Torrimex.Client.Model.Query.Builder
{
    /// <summary>
    /// The OData query options the client writes.
    /// </summary>
    public static class QueryStrings
    {
        public static class Page
        {
            /// <summary>
            /// For example Take 50 and Skip 100 give "$top=50&amp;$skip=100".
            /// </summary>
            public static string TopAndSkip(int take, int skip) => $"$top={take}&$skip={skip}";
        }

        /// <summary>
        /// Empty when there is no filter expression.
        /// </summary>
        public static string Filter(string expression) =>
            string.IsNullOrEmpty(expression) ? "" : "$filter=" + expression;

        /// <summary>
        /// Empty when there is no order expression.
        /// </summary>
        public static string OrderBy(string expression) =>
            string.IsNullOrEmpty(expression) ? "" : "$orderby=" + expression;
    }
}
