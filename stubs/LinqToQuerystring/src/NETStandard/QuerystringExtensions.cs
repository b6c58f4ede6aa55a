// Stand-in for the LinqToQuerystring package (not served): applies an OData query string
// ($filter, $orderby, $skip, $top) to an IQueryable<T>, as the offline repos call it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using global::LinqToQuerystring;

namespace LinqToQuerystring.NETStandard
{
    /// <summary>
    /// OData query options over IQueryable. The query may start with '?', its values may be
    /// URL-encoded, and options other than $filter, $orderby, $skip and $top are ignored.
    /// </summary>
    public static class QuerystringExtensions
    {
        private const string TopOption = "$top";
        private const string SkipOption = "$skip";

        /// <summary>
        /// Applies $filter, then $orderby, then $skip and $top. The result stays on the source's
        /// provider, so an EF Core set is still queried in the database. A maxPageSize above zero
        /// caps $top. A query it cannot read throws FormatException.
        /// </summary>
        public static IQueryable<T> LinqToQuerystring<T>(this IQueryable<T> query, string queryString = "",
            bool forceDynamicProperties = false, int maxPageSize = -1)
        {
            var options = Parse(queryString);
            if (options.TryGetValue("$filter", out var filter) && !string.IsNullOrWhiteSpace(filter))
            {
                query = query.Where(ODataExpressionParser.ParseFilter<T>(filter));
            }

            if (options.TryGetValue("$orderby", out var orderBy) && !string.IsNullOrWhiteSpace(orderBy))
            {
                query = ODataExpressionParser.ApplyOrderBy(query, orderBy);
            }

            var topSkip = ReadTopSkip(options);
            if (maxPageSize > 0 && (topSkip.Top == null || topSkip.Top > maxPageSize))
            {
                topSkip.Top = maxPageSize;
            }

            return query.ApplyTopSkip(topSkip);
        }

        /// <summary>
        /// Returns the query without its $top and $skip, which are handed back in topSkip. For
        /// example "?$top=10&amp;$skip=20&amp;$filter=Name eq 'a'" gives "$filter=Name eq 'a'"
        /// with Top 10 and Skip 20.
        /// </summary>
        public static string ExtractTopSkip(this string queryString, out TopSkip topSkip)
        {
            topSkip = ReadTopSkip(Parse(queryString));
            var rest = Split(queryString).Where(part => !IsOption(part, TopOption) && !IsOption(part, SkipOption));
            return string.Join("&", rest);
        }

        /// <summary>
        /// Skips then takes as topSkip says; a null topSkip leaves the query as it is.
        /// </summary>
        public static IQueryable<T> ApplyTopSkip<T>(this IQueryable<T> query, TopSkip topSkip)
        {
            if (topSkip?.Skip > 0)
            {
                query = query.Skip(topSkip.Skip.Value);
            }

            if (topSkip?.Top != null)
            {
                query = query.Take(topSkip.Top.Value);
            }

            return query;
        }

        private static TopSkip ReadTopSkip(Dictionary<string, string> options)
        {
            return new TopSkip { Top = ReadCount(options, TopOption), Skip = ReadCount(options, SkipOption) };
        }

        private static int? ReadCount(Dictionary<string, string> options, string name)
        {
            if (!options.TryGetValue(name, out var text) || string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            if (!int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var count))
            {
                throw new FormatException($"{name} must be a whole number, not '{text}'.");
            }

            return count;
        }

        private static IEnumerable<string> Split(string queryString)
        {
            return (queryString ?? "").TrimStart('?').Split('&').Where(part => part.Length > 0);
        }

        private static bool IsOption(string part, string name)
        {
            var eq = part.IndexOf('=');
            var key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq)).Trim();
            return string.Equals(key, name, StringComparison.OrdinalIgnoreCase);
        }

        private static Dictionary<string, string> Parse(string queryString)
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in Split(queryString))
            {
                var eq = part.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq)).Trim();
                options[key] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
            }

            return options;
        }
    }
}
