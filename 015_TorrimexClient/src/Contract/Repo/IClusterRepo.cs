/*
 * Declares sending a cluster for processing and flushing cached cluster results, both wrapped as
 * ICachedResponse. FlushCache takes an optional amount.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo.Cache;
using Torrimex.Client.Model.Dto.Portals;
using Torrimex.Client.Model.Dto.Portals.Clusters;

namespace Torrimex.Client.Contract.Repo
{
    public interface IClusterRepo : IBaseWebRepo
    {
        Task<ICachedResponse<ClusterResponseDto>> ProcessCluster(ClusterDto cluster);
        Task<IList<ICachedResponse<ClusterResponseDto>>> FlushCache(int? amount = null);
    }
}
