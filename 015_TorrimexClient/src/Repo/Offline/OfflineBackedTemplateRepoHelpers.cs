using System;

namespace Torrimex.Client.Repo.Offline {
    public static class OfflineBackedTemplateRepoHelpers {
        
        /// <summary>
        /// Produces the enum member name, which ToTemplateRequestType parses back to the same
        /// value.
        /// </summary>
        public static string AsString(this TemplateCacheRequestTypes type) {
            return type.ToString();
        }

        public static TemplateCacheRequestTypes ToTemplateRequestType(this string str) {
            // Matching is case-sensitive, and numeric strings also parse, even for undefined
            // values.
            if (Enum.TryParse<TemplateCacheRequestTypes>(str, out TemplateCacheRequestTypes result)) {
                return result;
            }

            // Null, empty or unrecognised names fall back to Invalid instead of throwing.
            return TemplateCacheRequestTypes.Invalid;
        }

    }
}
