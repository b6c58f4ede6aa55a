using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// SKUs: query, fetch, create, update, delete and stock counts; shared by the online repo and
    /// the offline-backed one.
    /// </summary>
    public interface IBaseSkuRepo : IBaseWebRepo
    {
        /// <summary>
        /// One page of SKUs matching the OData options; the total count is always asked for.
        /// </summary>
        Task<PageResult<SkuSummaryDto>> QuerySkus(string oDataQueryOptions = null);

        /// <summary>
        /// One page of SKUs matching the query.
        /// </summary>
        Task<PageResult<SkuSummaryDto>> QuerySkus(IRestQuery<SkuSummaryDto> query);

        /// <summary>
        /// One page of SKUs for the query, kept with it so the next page can be asked for.
        /// </summary>
        Task<IQueryResult<SkuSummaryDto>> QuerySkusContinuation(IRestQuery<SkuSummaryDto> query);

        /// <summary>
        /// The SKU with the id.
        /// </summary>
        Task<SkuDetailDto> GetSku(Guid id);

        /// <summary>
        /// Creates a SKU.
        /// </summary>
        Task<SkuDetailDto> CreateSku(AddSkuDto addDto);

        /// <summary>
        /// Updates a SKU.
        /// </summary>
        Task<SkuDetailDto> UpdateSku(UpdateSkuDto updateDto);

        /// <summary>
        /// Deletes the SKU; true when the server removed it.
        /// </summary>
        Task<bool> DeleteSku(Guid id);

        /// <summary>
        /// The ids of the SKUs deleted since the time (null: all of them).
        /// </summary>
        Task<List<Guid>> GetDeletedSkus(long? deletedOnOrAfter);

        /// <summary>
        /// One page of SKU stock counts.
        /// </summary>
        Task<PageResult<SkuStockCountDto>> GetSkuStockCount(string oDataQueryOptions = null);

        /// <summary>
        /// One page of SKU stock counts.
        /// </summary>
        Task<PageResult<SkuStockCountDto>> GetSkuStockCount(IRestQuery<SkuStockCountDto> query);

        /// <summary>
        /// The SKU with the id.
        /// </summary>
        Task<IList<PlaceSkuStockCountDto>> GetSkuStockCountForPlace(Guid placeId, bool includeChildren);
    }
}
