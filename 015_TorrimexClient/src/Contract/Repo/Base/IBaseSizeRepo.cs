using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Sizes;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IBaseSizeRepo : IBaseWebRepo
    {
        /// <summary>
        /// Optional OData query options; when null, the query is sent without options and returns
        /// the first page of sizes.
        /// </summary>
        Task<PageResult<SizeSummaryDto>> QuerySizes(string oDataQueryOptions = null);

        /// <summary>
        /// Same page query, built from a typed query object instead of a raw OData string.
        /// </summary>
        Task<PageResult<SizeSummaryDto>> QuerySizes(IRestQuery<SizeSummaryDto> query);

        /// <summary>
        /// Returns a continuation result, so later pages can be read from the same query.
        /// </summary>
        Task<IQueryResult<SizeSummaryDto>> QuerySizesContinuation(IRestQuery<SizeSummaryDto> query);

        Task<SizeDetailDto> GetSize(Guid id);

        Task<SizeDetailDto> CreateSize(AddSizeDto addDto);

        Task<SizeDetailDto> UpdateSize(UpdateSizeDto updateDto);

        /// <summary>
        /// Returns false when the delete does not succeed.
        /// </summary>
        Task<bool> DeleteSize(Guid id);

        /// <summary>
        /// Bulk upsert sizes - creates new ones or updates existing by code
        /// </summary>
        /// <param name="items">List of sizes to upsert</param>
        /// <returns>List of results indicating success/failure for each item</returns>
        Task<IList<BulkUpsertResultDto>> BulkUpsertSizes(IList<BulkUpsertDimItemDto> items);
    }
}
