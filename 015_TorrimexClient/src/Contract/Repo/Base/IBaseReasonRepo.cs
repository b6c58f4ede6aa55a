using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Reason Interface.
    /// </summary>
    public interface IBaseReasonRepo : IBaseWebRepo
    {
        /// <summary>
        /// Gets a page of Reasons.
        /// </summary>
        /// <param name="oDataQueryOptions"></param>
        /// <returns></returns>
        Task<Model.PageResult<ReasonSummaryDto>> QueryReasons(string oDataQueryOptions = null);

        /// <summary>
        /// Gets a page of Reasons.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        Task<Model.PageResult<ReasonSummaryDto>> QueryReasons(IRestQuery<ReasonSummaryDto> query);

        /// <summary>
        /// If the query result has more pages, gets the next.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        Task<IQueryResult<ReasonSummaryDto>> QueryReasonsContinuation(IRestQuery<ReasonSummaryDto> query);

        /// <summary>
        /// Gets a Reason by its Id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ReasonDetailDto> GetReasonById(Guid id);

        /// <summary>
        /// Create Reason.
        /// </summary>
        /// <param name="addDto"></param>
        /// <returns></returns>
        Task<ReasonDetailDto> CreateReason(AddReasonDto addDto);

        /// <summary>
        /// Update Reason.
        /// </summary>
        /// <returns></returns>
        Task<ReasonDetailDto> UpdateReason(UpdateReasonDto updateDto);

        /// <summary>
        /// Delete Reason.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<bool> DeleteReason(Guid id);

        /// <summary>
        /// Gets all the Reasons for the specified scope.
        /// </summary>
        /// <param name="scope"></param>
        Task<List<ReasonSummaryDto>> GetReasonsFor(ReasonScope scope);

        /// <summary>
        /// Gets all the Reason Ids which are deleted on or after specified timestamp.
        /// </summary>
        /// <param name="deletedOnOrAfter"></param>
        Task<List<Guid>> GetDeletedReasons(long? deletedOnOrAfter);

    }
}
