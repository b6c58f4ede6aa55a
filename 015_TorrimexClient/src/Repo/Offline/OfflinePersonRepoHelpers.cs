/*
 * Round-trips PersonCacheRequestTypes through strings, mapping text that fails to parse to
 * Invalid.
 */
using System;

namespace Torrimex.Client.Repo.Offline
{
    public static class OfflinePersonRepoHelpers
    {
        public static string AsString(this PersonCacheRequestTypes type) => type.ToString();

        public static PersonCacheRequestTypes ToPersonRequestType(this string str)
        {
            // Parsing is case-sensitive and accepts numeric strings, even undefined values.
            if (Enum.TryParse(str, out PersonCacheRequestTypes result))
                return result;

            return PersonCacheRequestTypes.Invalid;
        }
    }
}
