/*
 * Contract for any object that is identified by a read-only Guid Id.
 */
using System;

namespace Navigator.SharedKernel
{
    public interface IEntity
    {
        Guid Id { get; }
    }
}
