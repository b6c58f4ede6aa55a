/*
 * Represents a REST list query whose query string is the paging part followed by the distinct,
 * filter and order fragments, each joined with "&" and left out when empty.
 */
namespace Torrimex.Client.Model.Query.Builder
{
    public class UriQuery<T> : IRestQuery<T>
    {
        private readonly string _filter;
        private readonly string _order;
        private readonly string _distinct;

        public UriQuery(string filter, string order, int take, int skip, string distinct)
        {
            Take = take;
            Skip = skip;
            _filter = filter;
            _order = order;
            _distinct = distinct;
        }

        /// <summary>
        /// Take and Skip are read at call time, so changing them after construction changes the
        /// result; fragments are appended as given, without encoding.
        /// </summary>
        public string AsRestQuery()
        {
            var pageStr = QueryStrings.Page.TopAndSkip(Take, Skip);
            var query = "?" + pageStr;

            if (!string.IsNullOrEmpty(this._distinct))
            {
                query = query + "&" + _distinct;
            }

            if (!string.IsNullOrEmpty(this._filter))
            {
                query = query + "&" + _filter;
            }

            if (!string.IsNullOrEmpty(this._order))
            {
                query = query + "&" + _order;
            }
            
            return query;
        }

        public int Take { get; set; }
        public int Skip { get; set; }

        public static IRestQuery<T> NoFilter(int skip, int take)
        {
            // Swaps the arguments into the constructor's take-then-skip order.
            return new UriQuery<T>("", "", take, skip, "");
        }
    }
}
