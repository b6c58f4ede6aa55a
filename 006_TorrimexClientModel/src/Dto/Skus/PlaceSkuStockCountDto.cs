using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Skus
{
    /// <summary>
    /// Represents the count of skus stock at a place
    /// </summary>
    public class PlaceSkuStockCountDto
    {
        /// <summary>
        /// StateCounts is not initialised and stays null until set. Each entry carries its own
        /// PlaceId and PlaceName besides the ones here.
        /// </summary>
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string SkuNumber { get; set; }
        public string BarcodeNumber { get; set; }
        public string ItemCode { get; set; }

        public Guid PlaceId { get; set; }
        /// <summary>
        /// The Place Name - may span multiple Places if flat-packing & used for inventory
        /// </summary>
        public string PlaceName { get; set; }

        /// <summary>
        /// A collection of StateCount DTOs that represents the count of
        /// SKUs in a particular Item State
        /// </summary>
        public IList<StateCountDto> StateCounts { get; set; }

    }
}
