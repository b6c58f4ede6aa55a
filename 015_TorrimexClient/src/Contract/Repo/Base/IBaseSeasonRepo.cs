using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Seasons;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IBaseSeasonRepo : IBaseWebRepo
    {
        /// <summary>
        /// Optional OData query options; when null, the query is sent without options and returns
        /// the first page of seasons.
        /// </summary>
        Task<PageResult<SeasonSummaryDto>> QuerySeasons(string oDataQueryOptions = null);

        /// <summary>
        /// Same page query, built from a typed query object instead of a raw OData string.
        /// </summary>
        Task<PageResult<SeasonSummaryDto>> QuerySeasons(IRestQuery<SeasonSummaryDto> query);

        /// <summary>
        /// Returns a continuation result, so later pages can be read from the same query.
        /// </summary>
        Task<IQueryResult<SeasonSummaryDto>> QuerySeasonsContinuation(IRestQuery<SeasonSummaryDto> query);

        Task<SeasonDetailDto> GetSeason(Guid id);

        Task<SeasonDetailDto> CreateSeason(AddSeasonDto addDto);

        Task<SeasonDetailDto> UpdateSeason(UpdateSeasonDto updateDto);

        /// <summary>
        /// Returns false when the delete does not succeed.
        /// </summary>
        Task<bool> DeleteSeason(Guid id);

        /// <summary>
        /// Bulk upsert seasons - creates new ones or updates existing by code
        /// </summary>
        /// <param name="items">List of seasons to upsert</param>
        /// <returns>List of results indicating success/failure for each item</returns>
        Task<IList<BulkUpsertResultDto>> BulkUpsertSeasons(IList<BulkUpsertDimItemDto> items);
    }
}
