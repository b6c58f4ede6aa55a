/*
 * Keeps the current AuthenticatedTokenPair for authorised HTTP transfers, reads organisation, user
 * and agent ids out of its tokens, and forwards permission and identity updates to the permission
 * service. Callers replace one side's token group through the async setters, which compare that
 * side's login state before and after the swap. When a side ends up logged out, its permissions
 * are cleared. OnAuthenticationStatusChange fires only when that side's login state actually
 * flips. The id getters never throw: any failure while reading a token yields null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Authentication;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.EventArgs;
using Torrimex.Client.Model.Dto.Authentication;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Service
{
    public class AuthorisedHttpConfigService : IAuthorisedHttpTransferConfigService
    {
        #region Variables and Properties
        protected readonly IPermissionService _permissionService;
        protected readonly IServerLocationService _serverLocationService;

        private string _serverUri;
        /// <summary>
        /// Created here and only mutated in place by this class's setters, so GetTokenGroup hands
        /// out this one shared instance and its later changes.
        /// </summary>
        protected AuthenticatedTokenPair _tokenpPair = new AuthenticatedTokenPair();
        #endregion
        
        #region Events

        /// <summary>
        /// Raised on the caller's thread with the shared token pair as its argument, only when a
        /// setter changes a side's logged-in state.
        /// </summary>
        public event EventHandler<AuthenticationStatusChangeEventArgs> OnAuthenticationStatusChange;
        #endregion
        
        public AuthorisedHttpConfigService(IPermissionService permissionService, IServerLocationService serverLocationService)
        {
            _serverLocationService = serverLocationService;
            _permissionService = permissionService;
        }
        
        
        #region Token and ID Methods
        
        /// <summary>
        /// The user token wins when both sides have one and the agent token is the fallback. With
        /// neither, or if reading the token throws, the result is null.
        /// </summary>
        public Guid? GetOrganisationId()
        {
            try
            {
                if (_tokenpPair != null)
                {
                    if (_tokenpPair.UserTokens != null && !string.IsNullOrEmpty(_tokenpPair.UserTokens.Token))
                    {
                        return AuthHelpers.GetOrganisationIdFromToken(_tokenpPair.UserTokens.Token);
                    }
                    else if (_tokenpPair.AgentTokens != null && !string.IsNullOrEmpty(_tokenpPair.AgentTokens.Token))
                    {        
                        return AuthHelpers.GetOrganisationIdFromToken(_tokenpPair.AgentTokens.Token);
                    }
                }
            }
            catch
            {
                //silently fail on error
            }

            return null;
        }

        public Guid? GetLoggedInUserId()
        {
            try
            {
                if (_tokenpPair != null && _tokenpPair.UserTokens != null && !string.IsNullOrEmpty(_tokenpPair.UserTokens.Token))
                {
                    return AuthHelpers.GetUserIdFromToken(_tokenpPair.UserTokens.Token);
                }
            }
            catch
            {
                //silently fail on error
            }

            return null;
        }

        public Guid? GetLoggedInAgentId()
        {
            try
            {
                if (_tokenpPair != null && _tokenpPair.AgentTokens != null && !string.IsNullOrEmpty(_tokenpPair.AgentTokens.Token))
                {
                    return AuthHelpers.GetAgentIdFromToken(_tokenpPair.AgentTokens.Token);
                }
            }
            catch
            {
                //silently fail on error
            }

            return null;
        }

        /// <summary>
        /// Contains no await, so it completes synchronously with the same instance GetTokenGroup
        /// returns.
        /// </summary>
        public virtual async Task<AuthenticatedTokenPair> GetTokenGroupAsync()
        {
            return _tokenpPair;
        }

        public virtual AuthenticatedTokenPair GetTokenGroup()
        {
            return _tokenpPair;
        }

        /// <summary>
        /// Example: with no user token, setting a group whose Token is non-empty moves
        /// IsUserLoggedIn from false to true and raises the event. Replacing one valid token with
        /// another raises nothing. Setting null or an empty Token clears user permissions.
        /// </summary>
        public virtual async Task SetUserTokenGroupAsync(TokenGroup tokenGroup)
        {
            //Check token validity
            var beforeChange = _tokenpPair.IsUserLoggedIn;

            _tokenpPair.SetUserTokenGroup(tokenGroup);


            if (!_tokenpPair.IsUserLoggedIn)
            {
                _permissionService?.SetUserPermissions(null);
            }

            if (beforeChange != _tokenpPair.IsUserLoggedIn)
            {
                OnAuthenticationStatusChange?.Invoke(this, new AuthenticationStatusChangeEventArgs(_tokenpPair));
            }
        }

        /// <summary>
        /// Mirrors the user setter for the agent side, clearing only agent permissions.
        /// </summary>
        public virtual async Task SetAgentTokenGroupAsync(TokenGroup tokenGroup)
        {
            //Check token validity
            var beforeChange = _tokenpPair.IsAgentLoggedIn;
            _tokenpPair.SetAgentTokenGroup(tokenGroup);

            if (!_tokenpPair.IsAgentLoggedIn)
            {
                _permissionService?.SetAgentPermissions(null);
            }

            if (beforeChange != _tokenpPair.IsAgentLoggedIn)
            {
                OnAuthenticationStatusChange?.Invoke(this, new AuthenticationStatusChangeEventArgs(_tokenpPair));
            }
        }

        #endregion

        #region Permissions and Authenticated ID's

        /// <summary>
        /// These pass straight to the permission service and do nothing when none was supplied.
        /// </summary>
        public void SetUserPermissions(Dictionary<string, int> permissions)
        {
            _permissionService?.SetUserPermissions(permissions);
        }

        public void SetAuthenticatedUser(Guid? userId)
        {
            _permissionService?.SetAuthenticatedUser(userId);
        }

        public void SetAgentPermissions(Dictionary<string, int> permissions)
        {
            _permissionService?.SetAgentPermissions(permissions);
        }

        public void SetAuthenticatedAgent(Guid? agentId)
        {
            _permissionService?.SetAuthenticatedAgent(agentId);
        }

        #endregion
    }
}
