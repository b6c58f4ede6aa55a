/*
 * Groups the stock records counted at one place under the time of the stocktake, given as a
 * DateTimeOffset.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Stocks
{
    public class StocktakeResult
    {
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public DateTimeOffset DateTime { get; set; }
        public IList<StockRecord> StockRecords { get; set; }

        public StocktakeResult()
        {
            StockRecords = new List<StockRecord>();
        }
    }
}
