using Torrimex.Client.Model.Dto.Stocks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Read-only stock queries. Unlike the other repository contracts here, it does not extend
    /// IBaseWebRepo.
    /// </summary>
    public interface IRetailStockRepo
    {
        /// <summary>
        /// Gets the current stock given a place id. Can also retrieve stock sub locations by setting subLocations as true.
        /// </summary>
        /// <param name="placeId">Place that current stock is queried from</param>
        /// <param name="includeSubLocations">include sublocations of the place in the query</param>
        /// <returns></returns>
        Task<IList<CurrentStockRecord>> GetCurrentStock(Guid placeId, bool includeSubLocations = false);

        /// <summary>
        /// Gets the last completed stocktake result.
        /// </summary>
        /// <returns></returns>
        Task<StocktakeResult> GetLatestStocktake();
    }
}
