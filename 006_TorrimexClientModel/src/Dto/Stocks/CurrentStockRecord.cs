/*
 * Holds one SKU's identifying codes and stock counts together with a per-place breakdown and an
 * open-ended, string-keyed map of extra fields.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Stocks
{
    public class CurrentStockRecord
    {
        public Guid SkuId { get; set; }
        public string SkuName { get; set; }
        public string Barcode { get; set; }
        public string SkuNumber { get; set; }
        public string ItemCode { get; set; }
        public int TotalStock { get; set; }
        public int MissingStock { get; set; }
        public int ReservedStock { get; set; }
        public int AvailableStock { get; set; }
        public IList<StockLocation> StockLocations { get; set; }
        public IDictionary<string, object> Fields { get; set; }
        /// <summary>
        /// Both collections start empty rather than null, so callers can add locations or fields
        /// straight away.
        /// </summary>
        public CurrentStockRecord()
        {
            StockLocations = new List<StockLocation>();
            Fields = new Dictionary<string, object>();
        }
    }
}
