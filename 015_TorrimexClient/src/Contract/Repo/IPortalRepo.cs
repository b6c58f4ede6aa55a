using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Portals;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of portals.
    /// </summary>
    public interface IPortalRepo : IBaseWebRepo
    {
        /// <summary>
        /// Sends the status of the portal this agent runs.
        /// </summary>
        Task<bool> UpdatePortalStatus(PortalStatusDto statusDto);
    }
}
