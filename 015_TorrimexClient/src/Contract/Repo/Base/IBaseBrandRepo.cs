using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Brands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Interface that defines the expected methods and properties
    /// for fetching, creating, updating and deleting brands.
    /// </summary>
    public interface IBaseBrandRepo : IBaseWebRepo
    {
        /// <summary>
        ///  Queries a collection of brands based on the applied oDataQueryOptions as a single query.
        /// </summary>
        /// <param name="oDataQueryOptions">oData query (e.g $count or $filter)</param>
        /// <returns></returns>
        Task<PageResult<BrandSummaryDto>> QueryBrands(string oDataQueryOptions = null);

        /// <summary>
        /// Queries a collection of Query Brands specified by the restquery passed. 
        /// This method is useful for querying multiple brands and pagesizes
        /// of results greater than 30.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        Task<PageResult<BrandSummaryDto>> QueryBrands(IRestQuery<BrandSummaryDto> query);

        /// <summary>
        /// Queries a collection of Query Brands specified by an ongoing brand query. 
        /// This method is useful for querying multiple brands and pagesizes
        /// of results greater than 30.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        Task<IQueryResult<BrandSummaryDto>> QueryBrandsContinuation(IRestQuery<BrandSummaryDto> query);

        /// <summary>
        /// Fetches the a specific Brand based on its guid id.
        /// </summary>
        /// <param name="id">The id to fetch</param>
        /// <returns></returns>
        Task<BrandDetailDto> GetBrand(Guid id);

        /// <summary>
        /// Creates a brand.
        /// </summary>
        /// <param name="addDto"></param>
        /// <returns></returns>
        Task<BrandDetailDto> CreateBrand(AddBrandDto addDto);

        /// <summary>
        /// Updates a brand.
        /// </summary>
        /// <param name="updateDto"></param>
        /// <returns></returns>
        Task<BrandDetailDto> UpdateBrand(UpdateBrandDto updateDto);

        /// <summary>
        /// Deletes a brand.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<bool> DeleteBrand(Guid id);

        /// <summary>
        /// Synchronose the collection of brand items.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        Task<IList<BulkUpsertResultDto>> BulkUpsertBrands(IList<BulkUpsertDimItemDto> items);
    }
}
