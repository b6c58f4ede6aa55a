/*
 * Stores the current user's and agent's permissions as module-name and bit-level pairs and answers
 * access checks against them. HasPermission grants access if either set allows it, trying the
 * user's set first. The authenticated user and agent ids are stored alongside but play no part in
 * the check.
 */
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Authentication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Service
{
    public class PermissionService : IPermissionService
    {
        private IList<Permission> _agentPermissions;
        private Guid? _agentId;

        private IList<Permission> _userPermissions;
        private Guid? _userId;

        public PermissionService() { }

        /// <summary>
        /// Each call replaces the previous list; a null dictionary leaves an empty list, so the
        /// user then grants nothing. Keys become module names and values become bit levels.
        /// </summary>
        public void SetUserPermissions(Dictionary<string, int> permissions)
        {
            _userPermissions = new List<Permission>();

            if (permissions != null)
            {
                foreach (var permission in permissions)
                {
                    _userPermissions.Add(
                        new Permission
                        {
                            ModuleName = permission.Key,
                            PermissionLevel = permission.Value
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Same rules as the user version, applied to the agent's set.
        /// </summary>
        public void SetAgentPermissions(Dictionary<string, int> permissions)
        {
            _agentPermissions = new List<Permission>();

            if (permissions != null)
            {
                foreach (var permission in permissions)
                {
                    _agentPermissions.Add(
                        new Permission
                        {
                            ModuleName = permission.Key,
                            PermissionLevel = permission.Value
                        }
                    );
                }
            }
        }

        public bool HasPermission(PermissionModule module, DataAccessMode action)
        {
            // Both the stored name and the enum's name are lowercased, so names match regardless
            // of case; only the first matching entry in each list is tested, and a list that was
            // never set is null and skipped.
            var userClaim = _userPermissions?.FirstOrDefault(p => p.ModuleName.ToLower() == module.ToString().ToLower());

            if (userClaim != null && userClaim.CheckClaimHasPermission(action))
                return true;

            var agentClaim = _agentPermissions?.FirstOrDefault(p => p.ModuleName.ToLower() == module.ToString().ToLower());

            if (agentClaim != null && agentClaim.CheckClaimHasPermission(action))
                return true;

            return false;
        }

        public void SetAuthenticatedUser(Guid? userId)
        {
            _userId = userId;
        }

        public Guid? GetAuthenticatedUserId()
        {
            return _userId;
        }
        public void SetAuthenticatedAgent(Guid? agentId)
        {
            _agentId = agentId;
        }

        public Guid? GetAuthenticatedAgentId()
        {
            return _agentId;
        }
    }
}
