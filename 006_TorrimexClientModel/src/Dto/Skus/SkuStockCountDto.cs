using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Skus
{
    /// <summary>
    /// Stock of one SKU across all places, counted by item state.
    /// </summary>
    public class SkuStockCountDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string SkuNumber { get; set; }
        public string BarcodeNumber { get; set; }
        public string ItemCode { get; set; }
        public IList<StateCountDto> StateCounts { get; set; }
    }
}
