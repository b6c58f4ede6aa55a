namespace Torrimex.Client
{
    /// <summary>
    /// Joins OData query options to a relative url.
    /// </summary>
    public static class ODataQueryExtensions
    {
        /// <summary>
        /// The url with the options appended after a '?' (options that start with one keep it);
        /// null or empty options leave the url as it is.
        /// </summary>
        public static string ApplyOdataQueryOptions(this string url, string oDataQueryOptions)
        {
            if (string.IsNullOrEmpty(oDataQueryOptions))
            {
                return url;
            }

            return url + (oDataQueryOptions[0] == '?' ? string.Empty : "?") + oDataQueryOptions;
        }
    }
}
