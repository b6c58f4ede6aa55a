using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Styles;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IBaseStyleRepo : IBaseWebRepo
    {
        /// <summary>
        /// Optional OData query options; when null, the query is sent without options and returns
        /// the first page of styles.
        /// </summary>
        Task<PageResult<StyleSummaryDto>> QueryStyles(string oDataQueryOptions = null);

        /// <summary>
        /// Same page query, built from a typed query object instead of a raw OData string.
        /// </summary>
        Task<PageResult<StyleSummaryDto>> QueryStyles(IRestQuery<StyleSummaryDto> query);

        /// <summary>
        /// Returns a continuation result, so later pages can be read from the same query.
        /// </summary>
        Task<IQueryResult<StyleSummaryDto>> QueryStylesContinuation(IRestQuery<StyleSummaryDto> query);

        Task<StyleDetailDto> GetStyle(Guid id);

        Task<StyleDetailDto> CreateStyle(AddStyleDto addDto);

        Task<StyleDetailDto> UpdateStyle(UpdateStyleDto updateDto);

        /// <summary>
        /// Returns false when the delete does not succeed.
        /// </summary>
        Task<bool> DeleteStyle(Guid id);

        /// <summary>
        /// Bulk upsert styles - creates new ones or updates existing by code
        /// </summary>
        /// <param name="items">List of styles to upsert</param>
        /// <returns>List of results indicating success/failure for each item</returns>
        Task<IList<BulkUpsertResultDto>> BulkUpsertStyles(IList<BulkUpsertDimItemDto> items);
    }
}
