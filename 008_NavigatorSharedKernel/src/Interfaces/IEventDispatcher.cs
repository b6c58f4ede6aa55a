using System.Threading.Tasks;

namespace Navigator.SharedKernel.Interfaces
{
    /// <summary>
    /// Hands a raised domain event to its handlers.
    /// </summary>
    public interface IEventDispatcher
    {
        Task<bool> Dispatch<TEvent>(TEvent eventToDispatch) where TEvent : IDomainEvent;
    }
}
