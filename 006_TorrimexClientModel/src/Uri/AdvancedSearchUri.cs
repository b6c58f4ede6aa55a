/*
 * Maps each searchable entity to its segment under the advanced search prefix; every member is a
 * fixed string that takes no input, so callers pick the segment by entity and send any search
 * criteria elsewhere.
 */
namespace Torrimex.Client.Model.Uri
{
    public static class AdvancedSearchUri
    {
        public static string ServiceName { get { return "Api/AdvancedSearch"; } }
        public static string SearchItems { get { return "Items"; } }
        public static string SearchSkus { get { return "Skus"; } }
        /// <summary>
        /// This segment and itemmovements are lowercase while the rest are capitalized; each string
        /// is returned exactly as written.
        /// </summary>
        public static string SearchItemStateHistory { get { return "itemstatehistory"; } }
        public static string SearchPlaces { get { return "Places"; } }
        public static string SearchPersons { get { return "Persons"; } }
        public static string SearchCollections { get { return "Collections"; } }
        public static string SearchTasks { get { return "Tasks"; } }
        public static string SearchItemMovements { get { return "itemmovements"; } }
        public static string SearchOrders { get { return "Orders"; } }
        public static string SearchOrderLines { get { return "OrderLines"; } }
        public static string SearchServiceRecords { get { return "ServiceRecords"; } }
        public static string SearchServiceRecordItems { get { return "ServiceRecordItems"; } }
    }
}
