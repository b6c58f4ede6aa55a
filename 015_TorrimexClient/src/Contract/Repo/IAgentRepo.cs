using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Agent;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of agents.
    /// </summary>
    public interface IAgentRepo : IBaseWebRepo
    {
        /// <summary>
        /// The agent that is logged in.
        /// </summary>
        Task<AgentDetailDto> GetLoggedInAgent();

        /// <summary>
        /// Tells the server the logged-in agent is alive.
        /// </summary>
        Task<bool> SendHeartBeat(AgentHeartBeatDto heartBeat);
    }
}
