/*
 * Supplies route strings for product family calls: fixed properties for actions that take no id in
 * the path, and methods that put one family's Guid into the path in its default hyphenated form.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class ProductFamilyUri
    {
        public static string ServiceName { get { return "Api/ProductFamilies"; } }

        public static string GetFamilies { get { return "GetFilteredFamilies"; } }
        public static string CreateFamily { get { return "CreateFamily"; } }
        public static string UpdateFamily { get { return "UpdateFamily"; } }
        public static string AssignSkus { get { return "AssignSkus"; } }
        public static string UpdateFamilySkus { get { return "UpdateFamilySkus"; } }

        public static string GetFamily(Guid id)
        {
            return $"GetFamily/{id}";
        }
        public static string DeleteFamily(Guid id)
        {
            return $"DeleteFamily/{id}";
        }
        /// <summary>
        /// The flag is written as bool.ToString output, so DeleteFamily(id, true) yields
        /// "DeleteFamily/{guid}/True" with a capital T, while the one-argument overload sends no
        /// flag segment.
        /// </summary>
        public static string DeleteFamily(Guid id, bool unlink)
        {
            return $"DeleteFamily/{id}/{unlink}";
        }
        public static string GetFamilySkus(Guid id)
        {
            return $"GetFamilySkus/{id}";
        }
        public static string GetFamilySkusDetailed(Guid id)
        {
            return $"GetFamilySkusDetailed/{id}";
        }
    }
}
