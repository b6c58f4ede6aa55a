/*
 * Null-object ICurrentUser for when there is no signed-in user: no id, no visibility or management
 * rights, and WithPrincipal ignores the principal and returns this same instance.
 */
using System;
using System.Security.Principal;

namespace Navigator.SharedKernel.Interfaces
{
    public class DefaultCurrentUser : ICurrentUser
    {
        public Guid? UserId { get { return null; } }
        public bool HasUserVisibility { get { return false; } }
        public string UserVisibilityCacheKey { get { return null;  } }
        public bool HasManagementPermission { get { return false; } }

        public ICurrentUser WithPrincipal(IPrincipal principal)
        {
            return this;
        }
    }
}
