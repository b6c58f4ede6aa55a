using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Snapshots;
using Torrimex.Client.Model.Query;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="Snapshot"/> related actions
    /// </summary>
    public interface ISnapshotRepo : IBaseWebRepo
    {
        #region Snapshots
        /// <summary>
        /// Gets the snapshot.
        /// </summary>
        /// <param name="snapshotId">The snapshot identifier.</param>
        /// <returns>The requested snapshot.</returns>
        /// <exception cref="MissingEntityException">Thrown if the requested Snapshot is not found</exception>
        Task<SnapshotDetailDto> GetSnapshot(Guid snapshotId);

        /// <summary>
        /// Returns a paged result of <see cref="SnapshotSummaryDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="SnapshotSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="SnapshotSummaryDto"/>
        /// </example>
        Task<PageResult<SnapshotSummaryDto>> QuerySnapshots(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="SnapshotSummaryDto"/></returns>
        Task<PageResult<SnapshotSummaryDto>> QuerySnapshots(IRestQuery<SnapshotSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="SnapshotSummaryDto"/></returns>
        Task<IQueryResult<SnapshotSummaryDto>> QuerySnapshotsContinuation(IRestQuery<SnapshotSummaryDto> query);

        /// <summary>
        /// Create a snapshot
        /// </summary>
        /// <param name="snapshot">The snapshot to create</param>
        /// <exception cref="ApiException">Thrown if the request was unsuccessful</exception>
        Task<SnapshotDetailDto> CreateSnapshot(AddSnapshotDto snapshot);
        /// <summary>
        /// Deletes a snapshot
        /// </summary>
        /// <param name="id">The unique identifier of the snapshot</param>
        /// <returns>true if snapshot was removed successfully</returns>
        /// <exception cref="ApiException">Thrown if the action was unsuccessful</exception>
        Task<bool> Delete(Guid id);
        #endregion Snapshots
    }

}
