/*
 * Converts SkuCacheRequestTypes to its enum name and back, so a value written with AsString parses
 * again with ToSkuRequestType.
 */
using Torrimex.Client.Model;
using System;

namespace Torrimex.Client.Repo.Offline
{
    public static class OfflineSkuRepoHelpers
    {
        public static string AsString(this SkuCacheRequestTypes type)
        {
            return type.ToString();
        }

        public static SkuCacheRequestTypes ToSkuRequestType(this string str)
        {
            // This parse is case-sensitive and also accepts numeric text; text it cannot parse,
            // null included, yields Invalid.
            if(Enum.TryParse(str, out SkuCacheRequestTypes type)){
                return type;
            }

            return SkuCacheRequestTypes.Invalid;
        }
    }
}
