using System;
using Navigator.SharedKernel.Enums;

namespace Navigator.SharedKernel.Interfaces
{
    /// <summary>
    /// An event raised through DomainEvents and routed by organisation.
    /// </summary>
    public interface IDomainEvent
    {
        Guid Id { get; }

        Guid OrganisationId { get; }

        Guid? SourceId { get; }

        SourceType SourceType { get; }
    }
}
