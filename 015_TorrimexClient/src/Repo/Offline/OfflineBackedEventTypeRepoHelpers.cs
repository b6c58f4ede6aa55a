/*
 * Converts cache request type values to their enum names and back, so they can round-trip through
 * plain strings.
 */
using System;
using Torrimex.Client.Model;

namespace Torrimex.Client.Repo.Offline
{
    public static class OfflineBackedEventTypeRepoHelpers
    {
        public static string AsString(this EventTypeCacheRequestTypes type)
        {
            return type.ToString();
        }

        public static EventTypeCacheRequestTypes ToEventTypeRequestType(this string str)
        {
            if (Enum.TryParse(str, out EventTypeCacheRequestTypes result))
                return result;
            // Null, empty or unrecognised text falls back to Invalid; name matching is
            // case-sensitive, and numeric strings also parse.
            return EventTypeCacheRequestTypes.Invalid;
        }
    }
}
