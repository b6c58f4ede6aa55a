using System.Threading.Tasks;
using Navigator.SharedKernel.InternalMessaging;

namespace Navigator.SharedKernel.Interfaces
{
    /// <summary>
    /// Replays a stored domain event message.
    /// </summary>
    public interface IInternalMessageReplayer
    {
        Task<bool> ReplayMessage(ReplayDomainEventMessage message);
    }
}
