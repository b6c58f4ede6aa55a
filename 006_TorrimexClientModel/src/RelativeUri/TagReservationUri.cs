/*
 * Builds reservation paths that carry the target, either a SKU Guid or a GTIN string, followed by
 * the quantity, for example "ReserveBySku/{guid}/5".
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class TagReservationUri
    {
        public static string ServiceName { get { return "Api/TagReservations"; } }
        public static string ReserveBySku(Guid skuId, int quantity)
        {
            return $"ReserveBySku/{skuId}/{quantity}";
        }
        public static string ReserveByGtin(string gtin, int quantity)
        {
            return $"ReserveByGtin/{gtin}/{quantity}";
        }
    }
}
