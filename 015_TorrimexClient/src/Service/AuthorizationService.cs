/*
 * Runs user and agent login, SSO login, refresh and logout against an authentication repository
 * and pushes the results into the shared token store behind IAuthorisedHttpTransferConfigService.
 * Each operation picks the offline repository when AllowOffline is set and one was supplied, and
 * the online one otherwise. Successful responses store the token group, permissions and
 * authenticated id, and failed responses clear them. Any exception becomes an unsuccessful
 * response rather than escaping. Logged-in ids are derived lazily from the stored tokens and
 * cached in fields until the matching logout clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Authentication;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Helpers;
using Torrimex.Client.Model.Dto.Authentication;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Client.Service
{
    public class AuthorizationService : IAuthorizationService
    {
        #region Variables and Properties
        protected readonly ITorrimexOnlineConnectivityService _onlineConnectivityService;
        protected readonly IAuthorisedHttpTransferConfigService _authorisedHttpTransferConfig;
        /// <summary>
        /// Assigned only in the constructors: the online repository is the one given, and the
        /// offline one may be null.
        /// </summary>
        private IBaseAuthenticationRepo _onlineAuthenticationRepo;
        private IBaseAuthenticationRepo _offlineAuthenticationRepo;
        private readonly ILogService _logService;

        /// <summary>
        /// Lazily filled caches of ids read from the stored tokens; null means not yet resolved,
        /// not necessarily logged out.
        /// </summary>
        protected Guid? _loggedInUserId;
        protected Guid? _loggedInPersonId;
        protected Guid? _loggedInAgentId;
        #endregion

        /// <summary>
        /// Chains to the full constructor with no offline repository, so CanUseOfflineRepo stays
        /// false even if AllowOffline is later set.
        /// </summary>
        public AuthorizationService(IAuthenticationRepo authenticationRepo, 
            IAuthorisedHttpTransferConfigService authorisedHttpTransferConfig, 
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            ILogService logService)
            : this(authenticationRepo, null, authorisedHttpTransferConfig, onlineConnectivityService, logService)
        {
        }

        public AuthorizationService(IAuthenticationRepo authenticationRepo, 
            IOfflineBackedAuthenticationRepo offlineAuthenticationRepo, 
            IAuthorisedHttpTransferConfigService authorisedHttpTransferConfig, 
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            ILogService logService)
        {
            _onlineConnectivityService = onlineConnectivityService;
            _onlineAuthenticationRepo = authenticationRepo;
            _offlineAuthenticationRepo = offlineAuthenticationRepo;
            _authorisedHttpTransferConfig = authorisedHttpTransferConfig;
            _logService = logService;

            // Offline use is opt-in: even with an offline repository supplied, calls go online
            // until a caller sets AllowOffline to true.
            AllowOffline = false;
        }

        #region Login status properties

        /// <summary>
        /// Each reads the token store on every access, so the result follows token changes made
        /// through any path, and a missing config or token pair counts as not logged in.
        /// </summary>
        public bool IsLoggedIn => _authorisedHttpTransferConfig?.GetTokenGroup()?.IsLoggedIn == true;
        public bool IsAgentLoggedIn => _authorisedHttpTransferConfig?.GetTokenGroup()?.IsAgentLoggedIn == true;
        public bool IsUserLoggedIn => _authorisedHttpTransferConfig?.GetTokenGroup()?.IsUserLoggedIn == true;

        /// <summary>
        /// Extracts server messages from exception and places on response object
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private AuthenticationResponseDto GetAuthResponse(Exception e)
        {
            var response = new AuthenticationResponseDto();
            response.Success = false;

            // WebRepoException carries the server's own messages, which are formatted one by one
            // and passed through without logging. Any other exception is logged at Information
            // level and reported by its Message.
            if (e is WebRepoException)
            {
                response.Messages =
                    (e as WebRepoException).ServerMessages.Select(x => ExceptionFormatter.GetResponseMessageString(x))
                        .ToList();
            }
            else
            {
                _logService?.LogMessage("Error in AuthorizationService", ErrorLevel.Information, e);
                response.Messages = new List<string>() {e.Message};
            }

            return response;
        }
        
        public bool AllowOffline { get; set; }
        
        /// <summary>
        /// Both conditions are needed: with AllowOffline true but no offline repository, calls fall
        /// back to the online repository.
        /// </summary>
        private bool CanUseOfflineRepo => AllowOffline && _offlineAuthenticationRepo!=null;

        #endregion

        #region Standard user authentication methods

        /// <summary>
        /// Stores the response's token group directly, without logging out first and without the
        /// permission and authenticated-user updates that the other login paths make.
        /// </summary>
        public virtual async Task<AuthenticationResponseDto> UserSsoLogin()
        {
            AuthenticationResponseDto response = null;
            try
            {
                if (CanUseOfflineRepo)
                {
                    response = await _offlineAuthenticationRepo.SsoLogin();
                }
                else
                {
                    response = await _onlineAuthenticationRepo.SsoLogin();
                }

                // A null response passes null here, which logs the user out in the token store.
                await _authorisedHttpTransferConfig.SetUserTokenGroupAsync(response?.TokenGroup);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }
            
            return response;
        }

        /// <summary>
        /// A null response throws on Success, which the caller's catch turns into an error
        /// response. On success the order matters: tokens go in first so that the config service's
        /// logged-out check cannot wipe the permissions set right after.
        /// </summary>
        private async Task HandleUserLoginResponse(AuthenticationResponseDto response)
        {
            if (response.Success)
            {
                await _authorisedHttpTransferConfig.SetUserTokenGroupAsync(response?.TokenGroup);
                
                _authorisedHttpTransferConfig.SetUserPermissions(response.Permissions);
                // The user id is read from the new token through AuthHelpers. If that throws, the
                // exception reaches the caller's catch after tokens and permissions have already
                // been stored.
                _authorisedHttpTransferConfig.SetAuthenticatedUser(AuthHelpers.GetUserIdFromToken(response?.TokenGroup?.Token));

            }
            else
            {
                await _authorisedHttpTransferConfig.SetUserTokenGroupAsync(null);
                _authorisedHttpTransferConfig.SetUserPermissions(null);
                _authorisedHttpTransferConfig.SetAuthenticatedUser(null);
            }
        }

        public virtual async Task<AuthenticationResponseDto> UserLogin(string usernameOrEmail, string password)
        {
            // Logging out first means a failed or throwing login leaves no user session behind and
            // clears the cached user and person ids.
            await UserLogout();

            AuthenticationResponseDto response = null;
            try
            {
                if (CanUseOfflineRepo)
                {
                    response = await _offlineAuthenticationRepo.Login(usernameOrEmail, password);
                }
                else
                {
                    response = await _onlineAuthenticationRepo.Login(usernameOrEmail, password);
                }

                await HandleUserLoginResponse(response);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }
            
            return response;
        }

        public virtual async Task<AuthenticationResponseDto> RefreshUserLogin()
        {
            AuthenticationResponseDto response = null;
            try
            {
                // Uses the stored refresh token. With no user token group stored, reading Refresh
                // throws and the catch returns an unsuccessful response carrying that exception's
                // message.
                var tokenPair = await _authorisedHttpTransferConfig.GetTokenGroupAsync();

                if (CanUseOfflineRepo)
                {
                    response = await _offlineAuthenticationRepo.RefreshLogin(tokenPair.UserTokens.Refresh);
                }
                else
                {
                    response = await _onlineAuthenticationRepo.RefreshLogin(tokenPair.UserTokens.Refresh);
                }

                // Unlike login, no logout happens first, so the cached user and person ids survive
                // a successful refresh; a failed one clears tokens and permissions through the
                // handler.
                await HandleUserLoginResponse(response);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }

            return response;
        }
        
        /// <summary>
        /// Same flow with a refresh token supplied by the caller instead of the stored one.
        /// </summary>
        public virtual async Task<AuthenticationResponseDto> RefreshUserLogin(string refreshToken)
        {
            AuthenticationResponseDto response = null;
            try
            {
                if (CanUseOfflineRepo)
                {
                    response = await _offlineAuthenticationRepo.RefreshLogin(refreshToken);
                }
                else
                {
                    response = await _onlineAuthenticationRepo.RefreshLogin(refreshToken);
                }

                await HandleUserLoginResponse(response);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }

            return response;
        }

        public virtual async Task<AuthenticationResponseDto> UserLogin(ILoginCredentialsProvider credentials)
        {
            await UserLogout();

            AuthenticationResponseDto response = null;
            try
            {
                if (CanUseOfflineRepo)
                {
                    response = await _offlineAuthenticationRepo.Login(credentials);
                }
                else
                {
                    response = await _onlineAuthenticationRepo.Login(credentials);
                }

                await HandleUserLoginResponse(response);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }

            return response;
        }

        #endregion

        #region Agent authentication methods

        public virtual async Task<AuthenticationResponseDto> AgentLogin(AgentLoginDto agentLoginDto)
        {
            // The logout signals a false agent login status to the connectivity service, so a
            // successful login produces false followed by true.
            await AgentLogout();

            AuthenticationResponseDto response = null;
            try
            {
                if (CanUseOfflineRepo)
                {
                    response = await _offlineAuthenticationRepo.AgentLogin(agentLoginDto);
                }
                else
                {
                    response = await _onlineAuthenticationRepo.AgentLogin(agentLoginDto);
                }

                await HandleAgentLoginResponse(response);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }
            
            return response;
        }

        /// <summary>
        /// Only the success path notifies the connectivity service. The failure path clears tokens,
        /// permissions and agent id without a second false notification.
        /// </summary>
        private async Task HandleAgentLoginResponse(AuthenticationResponseDto response)
        {
            if (response.Success)
            {
                await _authorisedHttpTransferConfig.SetAgentTokenGroupAsync(response?.TokenGroup);
                _authorisedHttpTransferConfig.SetAgentPermissions(response.Permissions);
                _authorisedHttpTransferConfig.SetAuthenticatedAgent(AuthHelpers.GetAgentIdFromToken(response?.TokenGroup?.Token));
                _onlineConnectivityService.OnAgentLoginStatusChange(true);
            }
            else
            {
                await _authorisedHttpTransferConfig.SetAgentTokenGroupAsync(null);
                _authorisedHttpTransferConfig.SetAgentPermissions(null);
                _authorisedHttpTransferConfig.SetAuthenticatedAgent(null);
            }
        }

        /// <summary>
        /// Hardware-key variant of agent login, following the same logout, repository choice and
        /// handler steps.
        /// </summary>
        public virtual async Task<AuthenticationResponseDto> AgentLogin(string hardwareKey)
        {
            await AgentLogout();

            AuthenticationResponseDto response = null;
            try
            {
                if (CanUseOfflineRepo)
                {
                    response = await _offlineAuthenticationRepo.AgentLogin(hardwareKey);
                }
                else
                {
                    response = await _onlineAuthenticationRepo.AgentLogin(hardwareKey);
                }

                await HandleAgentLoginResponse(response);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }

            return response;
        }

        public virtual async Task<AuthenticationResponseDto> RefreshAgentLogin()
        {
            AuthenticationResponseDto response = null;
            try
            {
                var tokenPair = await _authorisedHttpTransferConfig.GetTokenGroupAsync();
                
                if (CanUseOfflineRepo)
                {
                    // Reads the stored agent refresh token; with no agent group stored this throws
                    // and becomes an unsuccessful response.
                    response = await _offlineAuthenticationRepo.RefreshAgentLogin(tokenPair.AgentTokens.Refresh);
                }
                else
                {
                    response = await _onlineAuthenticationRepo.RefreshAgentLogin(tokenPair.AgentTokens.Refresh);
                }
                await HandleAgentLoginResponse(response);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }
            
            return response;
        }

        /// <summary>
        /// Caller supplies the agent refresh token, and no logout happens first.
        /// </summary>
        public virtual async Task<AuthenticationResponseDto> RefreshAgentLogin(string refreshToken)
        {
            AuthenticationResponseDto response = null;
            try
            {
                if (CanUseOfflineRepo)
                {
                    response = await _offlineAuthenticationRepo.RefreshAgentLogin(refreshToken);
                }
                else
                {
                    response = await _onlineAuthenticationRepo.RefreshAgentLogin(refreshToken);
                }
                await HandleAgentLoginResponse(response);
            }
            catch (Exception e)
            {
                response = GetAuthResponse(e);
            }

            return response;
        }

        #endregion

        #region Login state helper methods

        /// <summary>
        /// Clearing the token group also clears user permissions and may raise the status event in
        /// the config service. The cached user and person ids are reset so the next getter call
        /// re-reads the token.
        /// </summary>
        public virtual async Task UserLogout()
        {
            await _authorisedHttpTransferConfig.SetUserTokenGroupAsync(null);
            _loggedInUserId = _loggedInPersonId = null;
        }

        public virtual async Task AgentLogout()
        {
            await _authorisedHttpTransferConfig.SetAgentTokenGroupAsync(null);
            _loggedInAgentId = null;
            // Sent on every agent logout, including the one that starts each agent login.
            _onlineConnectivityService.OnAgentLoginStatusChange(false);
        }

        public Guid? GetLoggedInUserId()
        {
            // Only a missing cached value triggers a lookup, so a null result is retried on each
            // call, while a found id is kept until UserLogout resets it.
            if (!_loggedInUserId.HasValue)
            {
                AuthenticatedTokenPair userTokens = _authorisedHttpTransferConfig.GetTokenGroup();
                try
                {
                    // Any exception while reading the id is swallowed and leaves it null.
                    _loggedInUserId = AuthHelpers.GetUserIdFromToken(userTokens?.UserTokens?.Token);
                }
                catch
                {
                    _loggedInUserId = default(Guid?);
                }
            }

            return _loggedInUserId;
        }
        
        /// <summary>
        /// Person id comes from the user token, not the agent token, and shares the user cache
        /// lifetime: only UserLogout resets it.
        /// </summary>
        public Guid? GetLoggedInPersonId()
        {
            if (!_loggedInPersonId.HasValue)
            {
                AuthenticatedTokenPair userTokens = _authorisedHttpTransferConfig.GetTokenGroup();
                try
                {
                    _loggedInPersonId = AuthHelpers.GetPersonIdFromToken(userTokens?.UserTokens?.Token);
                }
                catch
                {
                    _loggedInPersonId = default(Guid?);
                }
            }
        
            return _loggedInPersonId;
        }
        
        /// <summary>
        /// Cached like the user id, but reset by AgentLogout.
        /// </summary>
        public Guid? GetLoggedInAgentId()
        {
            if (!_loggedInAgentId.HasValue)
            {
                AuthenticatedTokenPair userTokens = _authorisedHttpTransferConfig.GetTokenGroup();
                try
                {
                    _loggedInAgentId = AuthHelpers.GetAgentIdFromToken(userTokens?.AgentTokens?.Token);
                }
                catch
                {
                    _loggedInAgentId = default(Guid?);
                }
            }

            return _loggedInAgentId;
        }

        #endregion
    }
}
