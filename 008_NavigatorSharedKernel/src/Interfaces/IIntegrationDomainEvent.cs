using System;
using System.Collections.Generic;

namespace Navigator.SharedKernel.Interfaces
{
    /// <summary>
    /// A domain event that is also sent to the listed integration agents.
    /// </summary>
    public interface IIntegrationDomainEvent : IDomainEvent
    {
        IList<Guid> ListenerAgents { get; }
    }
}
