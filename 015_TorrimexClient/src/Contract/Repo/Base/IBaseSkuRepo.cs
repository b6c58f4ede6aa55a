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
        Task<PageResult<SkuSummaryDto>> QuerySkus(string oDataQueryOptions = null);

        Task<PageResult<SkuSummaryDto>> QuerySkus(IRestQuery<SkuSummaryDto> query);

        Task<IQueryResult<SkuSummaryDto>> QuerySkusContinuation(IRestQuery<SkuSummaryDto> query);

        Task<SkuDetailDto> GetSku(Guid id);

        Task<SkuDetailDto> CreateSku(AddSkuDto addDto);

        Task<SkuDetailDto> UpdateSku(UpdateSkuDto updateDto);

        Task<bool> DeleteSku(Guid id);

        Task<List<Guid>> GetDeletedSkus(long? deletedOnOrAfter);

        Task<PageResult<SkuStockCountDto>> GetSkuStockCount(string oDataQueryOptions = null);

        Task<PageResult<SkuStockCountDto>> GetSkuStockCount(IRestQuery<SkuStockCountDto> query);

        Task<IList<PlaceSkuStockCountDto>> GetSkuStockCountForPlace(Guid placeId, bool includeChildren);
    }
}
