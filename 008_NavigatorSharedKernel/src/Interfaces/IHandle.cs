using System.Threading.Tasks;

namespace Navigator.SharedKernel.Interfaces
{
    /// <summary>
    /// A domain event handler as the dispatcher calls it.
    /// </summary>
    public interface IHandle
    {
        Task Handle(IDomainEvent domainEvent);
    }

    /// <summary>
    /// Registered per event type: the dispatcher resolves every IHandle of the event's runtime type.
    /// </summary>
    public interface IHandle<T> : IHandle where T : IDomainEvent
    {
    }
}
