/*
 * Converts ReasonCacheRequestTypes values to their enum names and back, so a name written by
 * AsString parses back to the same value.
 */
using System;

namespace Torrimex.Client.Repo.Offline
{
    public static class OfflineBackedReasonRepoHelpers
    {
        public static string AsString(this ReasonCacheRequestTypes type)
        {
            return type.ToString();
        }

        public static ReasonCacheRequestTypes ToReasonRequestType(this string str)
        {
            if (Enum.TryParse(str, out ReasonCacheRequestTypes val))
            {
                return val;
            }

            // Null or unmatched text falls back to Invalid rather than throwing.
            return ReasonCacheRequestTypes.Invalid;
        }
    }
}
