using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Colours;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IBaseColourRepo : IBaseWebRepo
    {
        /// <summary>
        /// Optional OData query options; when null, the query is sent without options and returns
        /// the first page.
        /// </summary>
        Task<PageResult<ColourSummaryDto>> QueryColours(string oDataQueryOptions = null);

        /// <summary>
        /// Same page query, built from a typed query object instead of a raw OData string.
        /// </summary>
        Task<PageResult<ColourSummaryDto>> QueryColours(IRestQuery<ColourSummaryDto> query);

        /// <summary>
        /// Returns a continuation result, so later pages can be fetched from the same query.
        /// </summary>
        Task<IQueryResult<ColourSummaryDto>> QueryColoursContinuation(IRestQuery<ColourSummaryDto> query);

        Task<ColourDetailDto> GetColour(Guid id);

        Task<ColourDetailDto> CreateColour(AddColourDto addDto);

        Task<ColourDetailDto> UpdateColour(UpdateColourDto updateDto);

        /// <summary>
        /// Returns false when the delete does not succeed, rather than a deleted record.
        /// </summary>
        Task<bool> DeleteColour(Guid id);

        /// <summary>
        /// Bulk upsert colours - creates new ones or updates existing by code
        /// </summary>
        /// <param name="items">List of colours to upsert</param>
        /// <returns>List of results indicating success/failure for each item</returns>
        Task<IList<BulkUpsertResultDto>> BulkUpsertColours(IList<BulkUpsertDimItemDto> items);
    }
}
