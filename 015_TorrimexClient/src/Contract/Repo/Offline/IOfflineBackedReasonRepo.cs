using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Reasons;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{

    /// <summary>
    /// Offline Backed Reason Repository.
    /// </summary>
    public interface IOfflineBackedReasonRepo : IOfflineRepoBase<ReasonSummaryDto, ReasonDetailDto>, IBaseReasonRepo
    {

        /// <summary>
        /// Delete a Reason.
        /// </summary>
        /// <param name="itemId">The id of the Reason.</param>
        Task<bool> DeleteReason(Guid itemId, bool addToCache = true);

        /// <summary>
        /// Create a reason.
        /// </summary>
        /// <param name="item">Reason object to add.</param>
        Task<ReasonDetailDto> CreateReason(AddReasonDto item, bool addToCache = true);

        /// <summary>
        /// Update a reason.
        /// </summary>
        /// <param name="updateDto">Reason object to update.</param>
        Task<ReasonDetailDto> UpdateReason(UpdateReasonDto updateDto, bool addToCache = true);

    }
}
