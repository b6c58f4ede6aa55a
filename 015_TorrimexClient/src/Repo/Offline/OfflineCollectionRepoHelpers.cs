namespace Torrimex.Client.Repo.Offline
{
    public static class OfflineCollectionRepoHelpers
    {
        public static string AsString(this CollectionCacheRequestTypes type)
        {
            return type.ToString();
        }

        public static CollectionCacheRequestTypes ToCollectionRequestType(this string str)
        {
            // Matching is case-sensitive, and numeric text parses even when it names no defined
            // member.
            if (System.Enum.TryParse(str, out CollectionCacheRequestTypes type))
                return type;

            // Null, empty or unrecognised text ends up here as Invalid.
            return CollectionCacheRequestTypes.Invalid;
        }
    }
}
