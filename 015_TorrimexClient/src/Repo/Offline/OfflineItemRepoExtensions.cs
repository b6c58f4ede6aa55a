using Torrimex.Client.Model;

namespace Torrimex.Client.Repo.Offline {
    public static class OfflineItemRepoExtensions {
        /// <summary>
        /// Saves the member name, which ToItemRequestType parses back.
        /// </summary>
        public static string AsString(this ItemCacheRequestTypes type) {
            return type.ToString();
        }

        public static ItemCacheRequestTypes ToItemRequestType(this string str) {
            // Case-sensitive match; null, empty or unknown text returns Invalid instead of
            // throwing.
            if(System.Enum.TryParse(str, out ItemCacheRequestTypes value)) {
                return value;
            } else {
                return ItemCacheRequestTypes.Invalid;
            }
        }
    }
}
