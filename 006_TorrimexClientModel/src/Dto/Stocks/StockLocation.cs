/*
 * Carries the four stock counts of one SKU at a single place, identified by PlaceId and PlaceName.
 */
using System;

namespace Torrimex.Client.Model.Dto.Stocks
{
    public class StockLocation
    {
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public int TotalStock { get; set; }
        public int MissingStock { get; set; }
        public int ReservedStock { get; set; }
        public int AvailableStock { get; set; }
    }
}
