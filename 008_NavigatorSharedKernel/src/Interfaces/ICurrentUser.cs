using System;
using System.Security.Principal;

namespace Navigator.SharedKernel.Interfaces
{
    /// <summary>
    /// The user a request runs as.
    /// </summary>
    public interface ICurrentUser
    {
        Guid? UserId { get; }

        bool HasUserVisibility { get; }

        string UserVisibilityCacheKey { get; }

        bool HasManagementPermission { get; }

        ICurrentUser WithPrincipal(IPrincipal principal);
    }
}
