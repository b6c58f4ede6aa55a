using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Contract.Service
{
    /// <summary>
    /// Permission Service interface - Manages the permissions of the logged in user.
    /// </summary>
    public interface IPermissionService
    {
        /// <summary>
        /// Sets the Permissions of an user.
        /// </summary>
        /// <param name="permissions"> New Permissions of the user. e.g. "ItemCreate":3 = PermissionModule.ItemCreate, DataAccessMode.Unrestricted </param>
        void SetUserPermissions(Dictionary<string, int> permissions);

        /// <summary>
        /// Is the current user have permission to 
        /// perform the given request using the given action.
        /// For instance: Do we have permission to scan Items (request) in Edit mode (action)?
        /// </summary>
        /// <param name="module">a Key to the Module (Type usually) we would like to perform the request for</param>
        /// <param name="action">The permission action on how the request should work</param>
        bool HasPermission(PermissionModule module, DataAccessMode action);

        /// <summary>
        /// Sets the logged in user ID.
        /// </summary>
        /// <param name="userId">The new user ID</param>
        void SetAuthenticatedUser(Guid? userId);

        /// <summary>
        /// Returns the logged in user ID. Null if there is no authenticated user
        /// </summary>
        /// <returns>Returns the authenticated user ID, if there is one.</returns>
        Guid? GetAuthenticatedUserId();

        /// <summary>
        /// Sets the Permissions of an agent.
        /// </summary>
        /// <param name="permissions"> New Permissions of the Agent. e.g. "ItemCreate":3 = PermissionModule.ItemCreate, DataAccessMode.Unrestricted </param>
        void SetAgentPermissions(Dictionary<string, int> permissions);

        /// <summary>
        /// Sets the logged in agent ID.
        /// </summary>
        /// <param name="agentId">The new agent ID</param>
        void SetAuthenticatedAgent(Guid? agentId);

        /// <summary>
        /// Returns the logged in agent ID. Null if there is no authenticated agent
        /// </summary>
        /// <returns>Returns the authenticated agent ID, if there is one.</returns>
        Guid? GetAuthenticatedAgentId();
    }
}
