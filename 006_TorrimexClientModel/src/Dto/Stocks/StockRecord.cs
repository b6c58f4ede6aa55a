/*
 * Holds one SKU's codes, its total, missing, reserved and available counts, and a string-keyed map
 * of extra fields, with no per-place breakdown.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Stocks
{
    public class StockRecord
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
        public IDictionary<string, object> Fields { get; set; }

        /// <summary>
        /// Fields starts as an empty dictionary, so it is never null after construction.
        /// </summary>
        public StockRecord()
        {
            Fields = new Dictionary<string, object>();
        }
    }
}
