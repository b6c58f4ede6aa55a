using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Query.Builder;

namespace Torrimex.Client.Model.Query
{
    /// <summary>
    /// A paged query with plain key=value filters, such as the last-sync time of an offline sync.
    /// </summary>
    public class RestQuery<T> : IRestQuery<T>
    {
        private readonly Dictionary<string, object> _filters = new Dictionary<string, object>();

        public RestQuery()
        {
            Take = QueryConstant.DEFAULT_TAKE;
        }

        public int Take { get; set; }
        public int Skip { get; set; }

        /// <summary>
        /// Adding a key again replaces its value.
        /// </summary>
        public RestQuery<T> AddFilter(string key, object value)
        {
            _filters[key] = value;
            return this;
        }

        /// <summary>
        /// For example "?$top=100&amp;$skip=0&amp;lastSyncDate=1577836800000".
        /// </summary>
        public string AsRestQuery()
        {
            var parts = new[] { QueryStrings.Page.TopAndSkip(Take, Skip) }
                .Concat(_filters.Select(f => $"{f.Key}={f.Value}"));
            return "?" + string.Join("&", parts);
        }
    }
}
