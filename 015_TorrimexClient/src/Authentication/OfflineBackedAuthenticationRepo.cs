/*
 * Authenticates users and agents against an online repository, and falls back to credentials
 * cached in a local database when the device is offline, forced offline, or the online call fails
 * with a connectivity exception. Each successful online login writes tokens, permissions and, for
 * password logins, a password hash into the local store, so a later offline login can be matched
 * against that record. Connectivity state lives in flags that the connectivity service's events
 * keep current. Every login path ends by pushing the result's permissions into the authorised HTTP
 * transfer config service, along with the id read from its token, or an empty Guid when no token
 * was obtained.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Crypto;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Authentication;
using Torrimex.Client.Model.Model.Authentication;
using Torrimex.Client.Repo.Offline;
using Microsoft.EntityFrameworkCore;

namespace Torrimex.Client.Authentication
{
    

    public class OfflineBackedAuthenticationRepo : IOfflineBackedAuthenticationRepo
    {
        /// <summary>
        /// Local database context built from the offline db config and owned by this instance.
        /// Every read and save of cached users, agents and permissions goes through it.
        /// </summary>
        private TorrimexClientContext _context;
        private IAuthenticationRepo _authenticationRepo;
        private IUserRepo _userRepo;
        private IAgentRepo _agentRepo;
        private ITorrimexOnlineConnectivityService _onlineConnectivityService;
        private IAuthorisedHttpTransferConfigService _authorisedHttpTransferConfigService;
        /// <summary>
        /// _isOnline starts from IsDeviceOnline and then changes only through the connectivity
        /// events. _tryOnlineFirst comes from config and never changes. _isForcedOffline starts
        /// false and is set only when the offline event fires.
        /// </summary>
        private bool _isOnline;
        private bool _tryOnlineFirst;
        private bool _isForcedOffline;

        public OfflineBackedAuthenticationRepo(IOfflineDbConfig dbConfig,
            IAuthorisedHttpTransferConfigService authorisedHttpTransferConfigService,
            ITorrimexOnlineConnectivityService onlineConnectivityService, IAuthenticationRepo authenticationRepo,
            IUserRepo userRepo, IAgentRepo agentRepo)
        {
            _context = new TorrimexClientContext(dbConfig);
            _authenticationRepo = authenticationRepo;
            _onlineConnectivityService = onlineConnectivityService;
            _userRepo = userRepo;
            _agentRepo = agentRepo;
            _authorisedHttpTransferConfigService = authorisedHttpTransferConfigService;
            // The handlers are attached before the initial online state is read, so a change
            // raised after this point still updates the flags.
            _onlineConnectivityService.OnSystemOnline += OnSystemOnline;
            _onlineConnectivityService.OnSystemOffline += OnSystemOffline;
            _isOnline = _onlineConnectivityService.IsDeviceOnline();
            _tryOnlineFirst = dbConfig.AlwaysTryOnlineFirst;
        }

        private void OnSystemOffline(object sender, System.EventArgs e)
        {
            _isOnline = false;
            // Forced-offline is queried only on the offline transition. The online handler clears
            // it unconditionally.
            _isForcedOffline = _onlineConnectivityService.IsForcedOffline();
        }

        private void OnSystemOnline(object sender, System.EventArgs e)
        {
            _isOnline = true;
            _isForcedOffline = false;
        }

        /// <summary>
        /// The online call is made only when the device is not forced offline and is either online
        /// or configured to try online first. An unsuccessful online response is turned into an
        /// exception, so only connectivity failures fall through to the local cache and any other
        /// rejection propagates to the caller. For example, with try-online-first set and no
        /// network, the call throws a connectivity exception, webException becomes true, and the
        /// cached user is checked instead.
        /// </summary>
        public async Task<AuthenticationResponseDto> Login(string usernameOrEmail, string password)
        {
            var result = new AuthenticationResponseDto();
            var webException = false;
            try
            {
                if (!_isForcedOffline)
                {
                    if (_isOnline || _tryOnlineFirst)
                    {
                        result = await _authenticationRepo.Login(usernameOrEmail, password);
                        // The joined server messages become the exception text, so a failed online
                        // login surfaces as a thrown exception rather than as a returned failed
                        // result.
                        if (!result.Success)
                            throw new Exception(string.Join(",", result.Messages));
                        // The plain password is passed so that its hash is stored and a later
                        // offline login with the same password can match.
                        await UpdateLocalAuthenticatedUser(result, password);
                    }
                }
            }
            catch (Exception e)
            {
                // Connectivity failures are absorbed here and a fresh online check is queued.
                // webException then forces the offline branch below.
                if (e.IsConnectivityException())
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            // The local fallback runs in three cases: the online attempt was skipped because the
            // device is offline and online-first is off; a connectivity exception occurred; or the
            // device is forced offline. After a successful online login none of these hold, so the
            // online result is returned.
            if ((!_isOnline && !_tryOnlineFirst) || webException || _isForcedOffline)
            {
                // An empty password hashes to an empty string, and the next line skips the lookup
                // entirely for an empty password. A cached user stored with an empty hash
                // therefore cannot be matched here.
                var hashedPassword = GetPasswordHash(password);
                // Matches either email or username case-insensitively, ignoring blank stored
                // values, and also requires an exact match of the stored hash. The predicate is an
                // expression, so EF Core evaluates it against the local store.
                var localUser = string.IsNullOrEmpty(password) ? null : GetAuthenticatedUserBy(u => ((u.Email.ToLower() == usernameOrEmail.ToLower() && !string.IsNullOrEmpty(u.Email)) || (u.Username.ToLower() == usernameOrEmail.ToLower() && !string.IsNullOrEmpty(u.Username))) &&
                                                                             u.PasswordHash == hashedPassword);
                if (localUser != null)
                {
                    // The organisation id is read from the cached token, and the cached token and
                    // refresh token are returned as the token group.
                    result = new AuthenticationResponseDto(AuthHelpers.GetOrganisationIdFromToken(localUser.Token));
                    result.Success = true;
                    result.TokenGroup.Token = localUser.Token;
                    result.TokenGroup.Refresh = localUser.RefreshToken;
                    // If the cached permissions repeat a module name, the first level seen is
                    // kept.
                    localUser.Permissions.ToList().ForEach(p =>
                    {
                        if (!result.Permissions.Keys.Contains(p.ModuleName))
                        {
                            result.Permissions.Add(p.ModuleName, p.PermissionLevel);
                        }
                    });
                }
                else
                {
                    // On this path no cached match was found, so Success stays at its default and
                    // only the message is added.
                    result.Messages.Add("Invalid User login credentials, username and/or password");
                }
            }

            // These setters run on every outcome. A result without a token sets the authenticated
            // user to Guid.Empty, and the permissions are whatever the result holds, possibly
            // none.
            _authorisedHttpTransferConfigService.SetUserPermissions(result?.Permissions);
            _authorisedHttpTransferConfigService.SetAuthenticatedUser(!string.IsNullOrEmpty(result?.TokenGroup.Token) ? AuthHelpers.GetUserIdFromToken(result?.TokenGroup.Token) : Guid.Empty);

            return result;
        }

        /// <summary>
        /// Unlike Login, an unsuccessful online refresh is returned as it is, without throwing, and
        /// the local cache is touched only when the refresh succeeds. The offline fallback looks
        /// for a cached user whose refresh token equals the one given.
        /// </summary>
        public async Task<AuthenticationResponseDto> RefreshLogin(string refreshToken)
        {
            var result = new AuthenticationResponseDto();
            var webException = false;

            try
            {
                if (!_isForcedOffline)
                {
                    if (_isOnline || _tryOnlineFirst)
                    {

                        result = await _authenticationRepo.RefreshLogin(refreshToken);
                        // No password is passed, so an existing cached user keeps its stored hash,
                        // and a newly created one gets an empty hash.
                        if (result?.Success == true)
                            await UpdateLocalAuthenticatedUser(result);
                    }
                }
            }
            catch (Exception e)
            {
                if (e.IsConnectivityException())
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;

                }
            }
            if ((!_isOnline && !_tryOnlineFirst) || webException || _isForcedOffline)
            {
                // Exact refresh-token match. If the online refresh succeeded, the cached row
                // already holds the new refresh token.
                var localUser = GetAuthenticatedUserBy(u => u.RefreshToken == refreshToken);
                if (localUser != null)
                {
                    result = new AuthenticationResponseDto(AuthHelpers.GetOrganisationIdFromToken(localUser.Token));
                    result.Success = true;
                    result.TokenGroup.Token = localUser.Token;
                    result.TokenGroup.Refresh = localUser.RefreshToken;
                    localUser.Permissions.ToList().ForEach(p =>
                    {
                        result.Permissions.Add(p.ModuleName, p.PermissionLevel);
                    });
                }
                else
                {
                    result.Messages.Add("Invalid User login credentials, refresh token");
                }

            }

            // As with Login, the transfer config is always updated, with Guid.Empty when no token
            // was obtained.
            _authorisedHttpTransferConfigService.SetUserPermissions(result?.Permissions);
            _authorisedHttpTransferConfigService.SetAuthenticatedUser(!string.IsNullOrEmpty(result?.TokenGroup.Token) ? AuthHelpers.GetUserIdFromToken(result?.TokenGroup.Token) : Guid.Empty);

            return result;

        }

        /// <summary>
        /// Unpacks the credentials provider into the username/password overload, so the same online
        /// and offline rules apply.
        /// </summary>
        public async Task<AuthenticationResponseDto> Login(ILoginCredentialsProvider credentials)
        {
            return await Login(credentials.UserName, credentials.Password);
        }

        /// <summary>
        /// Registration is online only, with no local fallback. A connectivity failure queues an
        /// online check and reports false, and any other exception propagates.
        /// </summary>
        public async Task<bool> Register(RegistrationDto registrationDto)
        {
            try
            {
                var result = await _authenticationRepo.Register(registrationDto);
                return result;

            }
            catch (Exception e)
            {
                if (e.IsConnectivityException())
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return false;
                }
                else
                {
                    throw e;
                }
            }
        }

        #region Agent Authentication

        /// <summary>
        /// Follows the same online-then-cache flow as Login, but against the agent repository and
        /// the cached agent table. The offline match uses the hardware key only, and an empty key
        /// skips the lookup and yields the failure message.
        /// </summary>
        public async Task<AuthenticationResponseDto> AgentLogin(AgentLoginDto agentLoginDto)
        {
            var result = new AuthenticationResponseDto();
            var webException = false;
            try
            {
                if (!_isForcedOffline)
                {
                    if (_isOnline || _tryOnlineFirst)
                    {
                        result = await _authenticationRepo.AgentLogin(agentLoginDto);
                        if (!result.Success)
                            throw new Exception(string.Join(",", result.Messages));
                        // No password exists for agents; the cached agent row is keyed by the
                        // hardware key of the agent the agent repo reports as logged in.
                        await UpdateLocalAuthenticatedAgent(result);
                    }
                }
            }
            catch (Exception e)
            {
                if (e.IsConnectivityException())
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }

            if ((!_isOnline && !_tryOnlineFirst) || webException || _isForcedOffline)
            {
                // A null or empty hardware key leaves localAgent null, so the else branch below
                // adds the failure message.
                var localAgent = !string.IsNullOrEmpty(agentLoginDto.HardwareKey) ? GetAuthenticatedAgentBy(u => u.HardwareKey == agentLoginDto.HardwareKey) : null;
                if (localAgent != null)
                {
                    result = new AuthenticationResponseDto(AuthHelpers.GetOrganisationIdFromToken(localAgent.Token));
                    result.Success = true;
                    result.TokenGroup.Token = localAgent.Token;
                    result.TokenGroup.Refresh = localAgent.RefreshToken;
                    localAgent.Permissions.ToList().ForEach(p =>
                    {
                        if (!result.Permissions.Keys.Contains(p.ModuleName))
                        {
                            result.Permissions.Add(p.ModuleName, p.PermissionLevel);
                        }
                    });
                }
                else
                {
                    result.Messages.Add("Invalid Agent login credentials, Hardwarekey: " + agentLoginDto.HardwareKey);
                }
            }

            // The agent-specific setters are used, so the user permissions and user id held by the
            // transfer config are not changed by an agent login.
            _authorisedHttpTransferConfigService.SetAgentPermissions(result?.Permissions);
            _authorisedHttpTransferConfigService.SetAuthenticatedAgent(!string.IsNullOrEmpty(result?.TokenGroup.Token) ? AuthHelpers.GetAgentIdFromToken(result?.TokenGroup.Token) : Guid.Empty);
            return result;
        }

        /// <summary>
        /// Wraps the bare hardware key in an AgentLoginDto so the full agent login flow, including
        /// the offline lookup by key, applies.
        /// </summary>
        public async Task<AuthenticationResponseDto> AgentLogin(string hardwareKey)
        {
            return await AgentLogin(new AgentLoginDto() { HardwareKey = hardwareKey });
        }

        /// <summary>
        /// Agent counterpart of RefreshLogin. A failed online refresh is returned without throwing,
        /// and the cache is updated only on success.
        /// </summary>
        public async Task<AuthenticationResponseDto> RefreshAgentLogin(string refreshToken)
        {
            var result = new AuthenticationResponseDto();
            var webException = false;

            try
            {
                if (!_isForcedOffline)
                {
                    if (_isOnline || _tryOnlineFirst)
                    {

                        result = await _authenticationRepo.RefreshAgentLogin(refreshToken);
                        if (result?.Success == true)
                            await UpdateLocalAuthenticatedAgent(result);
                    }
                }
            }
            catch (Exception e)
            {
                if (e.IsConnectivityException())
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            if ((!_isOnline && !_tryOnlineFirst) || webException || _isForcedOffline)
            {
                // Exact match on the cached agent refresh token.
                var localAgent = GetAuthenticatedAgentBy(u => u.RefreshToken == refreshToken);
                if (localAgent != null)
                {
                    result = new AuthenticationResponseDto(AuthHelpers.GetOrganisationIdFromToken(localAgent.Token));
                    result.Success = true;
                    result.TokenGroup.Token = localAgent.Token;
                    result.TokenGroup.Refresh = localAgent.RefreshToken;
                    localAgent.Permissions.ToList().ForEach(p =>
                    {
                        result.Permissions.Add(p.ModuleName, p.PermissionLevel);
                    });
                }
                else
                {
                    result.Messages.Add("Invalid Agent login credentials, refresh token");
                }

            }

            _authorisedHttpTransferConfigService.SetAgentPermissions(result?.Permissions);
            _authorisedHttpTransferConfigService.SetAuthenticatedAgent(!string.IsNullOrEmpty(result?.TokenGroup.Token) ? AuthHelpers.GetAgentIdFromToken(result?.TokenGroup.Token) : Guid.Empty);

            return result;

        }
        #endregion

        #region Ntfs Sso Authenticator
        /// <summary>
        /// The online SSO call needs no credentials from the caller. Offline, the cached user is
        /// found by an SSO username built from the USERDOMAIN and USERNAME environment variables.
        /// The cached SsoUsername is filled at online login from the person's "Domain Username"
        /// extended property, so an offline SSO login only works for someone who has logged in
        /// online before with that property set.
        /// </summary>
        public async Task<AuthenticationResponseDto> SsoLogin()
        {
            var result = new AuthenticationResponseDto();
            var webException = false;
            try
            {
                if (!_isForcedOffline)
                {
                    if (_isOnline || _tryOnlineFirst)
                    {
                        result = await _authenticationRepo.SsoLogin();
                        if (!result.Success)
                            throw new Exception(string.Join(",", result.Messages));
                        // No password is passed, so a user first cached through SSO has an empty
                        // password hash and cannot log in offline with a password.
                        await UpdateLocalAuthenticatedUser(result);
                    }
                }
            }
            catch (Exception e)
            {
                if (e.IsConnectivityException())
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            if ((!_isOnline && !_tryOnlineFirst) || webException || _isForcedOffline)
            {
                // String.Concat treats a missing environment variable as an empty string, so the
                // result is never null.
                var ssoUsername = String.Concat(Environment.GetEnvironmentVariable("USERDOMAIN"), Char.ConvertFromUtf32(92), Environment.GetEnvironmentVariable("USERNAME"));
                var localUser = GetAuthenticatedUserBy(u => (u.SsoUsername == ssoUsername ));
                if (localUser != null)
                {
                    result = new AuthenticationResponseDto(AuthHelpers.GetOrganisationIdFromToken(localUser.Token));
                    result.Success = true;
                    result.TokenGroup.Token = localUser.Token;
                    result.TokenGroup.Refresh = localUser.RefreshToken;
                    localUser.Permissions.ToList().ForEach(p =>
                    {
                        if (!result.Permissions.Keys.Contains(p.ModuleName))
                        {
                            result.Permissions.Add(p.ModuleName, p.PermissionLevel);
                        }
                    });
                }
                else
                {
                    result.Messages.Add("Invalid login credentials, username and/or password");
                }
            }

            _authorisedHttpTransferConfigService.SetUserPermissions(result?.Permissions);
            _authorisedHttpTransferConfigService.SetAuthenticatedUser(!string.IsNullOrEmpty(result?.TokenGroup.Token) ? AuthHelpers.GetUserIdFromToken(result?.TokenGroup.Token) : Guid.Empty);

            return result;
        }
        #endregion

        /// <summary>
        /// Loads every cached user into the context, marks each one for removal, and commits all
        /// deletions in one SaveChangesAsync.
        /// </summary>
        public async Task DeleteAllAuthenticatedUsers()
        {
            _context.Set<AuthenticatedUser>().ToList().ForEach(e => _context.Set<AuthenticatedUser>().Remove(e));

            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Finds the cached user whose token equals the user token currently held by the transfer
        /// config. When there is no token, the IsNullOrEmpty clause makes the predicate false, so
        /// null is returned.
        /// </summary>
        public async Task<AuthenticatedUser> GetAuthenticatedUser()
        {
            var tokens = (await _authorisedHttpTransferConfigService.GetTokenGroupAsync()).UserTokens;
            var tokenStr = tokens?.Token;
            var authenticatedUser = GetAuthenticatedUserBy(u => u.Token == tokenStr && !string.IsNullOrEmpty(tokenStr));
            return authenticatedUser;
        }

        /// <summary>
        /// Agent counterpart of DeleteAllAuthenticatedUsers: loads all rows, removes each one, then
        /// saves once.
        /// </summary>
        public async Task DeleteAllAuthenticatedAgents()
        {
            _context.Set<AuthenticatedAgent>().ToList().ForEach(e => _context.Set<AuthenticatedAgent>().Remove(e));

            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Looks up the cached agent by the agent token currently held by the transfer config, and
        /// returns null when no token is held.
        /// </summary>
        public async Task<AuthenticatedAgent> GetAuthenticatedAgent()
        {
            var tokens = (await _authorisedHttpTransferConfigService.GetTokenGroupAsync()).AgentTokens;
            var tokenStr = tokens?.Token;
            var authenticatedAgent = GetAuthenticatedAgentBy(u => u.Token == tokenStr && !string.IsNullOrEmpty(tokenStr));
            return authenticatedAgent;
        }

        /// <summary>
        /// A null or empty password returns an empty string, which is stored for logins made
        /// without a password. Otherwise the same constant string is passed with the password on
        /// every call, and the offline password check relies on that, because it compares a freshly
        /// computed value with the stored one.
        /// </summary>
        private string GetPasswordHash(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }

            var hashProvider = new Sha256HashService();
            return hashProvider.GenerateHash("ac6d673c-93d9-4143-881d-f155e049b512", password);
        }

        #region Helpers

        /// <summary>
        /// Permissions are eagerly included so that the offline paths can copy them into the
        /// response. FirstOrDefault returns null when no row matches.
        /// </summary>
        private AuthenticatedUser GetAuthenticatedUserBy(Expression<Func<AuthenticatedUser,bool>> predicate)
        {
            return _context.AuthenticatedUsers.Include(x => x.Permissions).FirstOrDefault(predicate);
        }

        /// <summary>
        /// The token group is stored in the transfer config before the user repo is asked for the
        /// logged-in user. The cached row is then found by case-sensitive email or username match,
        /// unlike the lowercased comparison in offline login. Because the method throws if any step
        /// fails, a connectivity failure here also sends Login into its offline branch.
        /// </summary>
        private async Task UpdateLocalAuthenticatedUser(AuthenticationResponseDto response, string password = null)
        {
            await _authorisedHttpTransferConfigService.SetUserTokenGroupAsync(response?.TokenGroup);


            var onlineUser = await _userRepo.GetLoggedInUser();
            var localUser = GetAuthenticatedUserBy(u => ((u.Email == onlineUser.Email && !string.IsNullOrEmpty(u.Email)) || (u.Username == onlineUser.UserName && !string.IsNullOrEmpty(u.Username))));
            if (localUser == null)
            {
                // A new cache row gets a fresh Guid. Its password hash is empty when no password
                // was given, as with refresh and SSO.
                var newLocalUser = new AuthenticatedUser()
                {
                    Id = Guid.NewGuid(),
                    UserId = onlineUser.Id,
                    PersonId = onlineUser.PersonId,
                    Email = onlineUser.Email,
                    Username = onlineUser.UserName,
                    PasswordHash = GetPasswordHash(password),
                    Token = response?.TokenGroup.Token,
                    RefreshToken = response?.TokenGroup.Refresh,
                    GivenName = onlineUser.GivenName,
                    Surname = onlineUser.Surname,
                    SsoUsername = onlineUser.PersonExtendedPropertyList.FirstOrDefault(x => x.ExtendedPropertyName == "Domain Username")?.Value
                };

                // Each permission pair in the response becomes a new Permission row with its own
                // Guid, attached to the new user.
                if (response != null)
                {
                    foreach (var permissionPair in response.Permissions)
                    {
                        newLocalUser.Permissions.Add(
                            new Permission() {Id = Guid.NewGuid(), ModuleName = permissionPair.Key, PermissionLevel = permissionPair.Value});
                    }
                }
                _context.AuthenticatedUsers.Add(newLocalUser);
            }
            else
            {
                // For an existing row, the identity and token fields are overwritten from the
                // online data. The password hash is replaced only when a password was supplied, so
                // refresh and SSO logins keep the earlier hash.
                localUser.UserId = onlineUser.Id;
                localUser.PersonId = onlineUser.PersonId;
                localUser.Email = onlineUser.Email;
                localUser.Username = onlineUser.UserName;
                if (!string.IsNullOrEmpty(password))
                {
                    localUser.PasswordHash = GetPasswordHash(password);
                }
                localUser.Token = response?.TokenGroup.Token;
                localUser.RefreshToken = response?.TokenGroup.Refresh;
                localUser.GivenName = onlineUser.GivenName;
                localUser.Surname = onlineUser.Surname;
                localUser.SsoUsername = onlineUser.PersonExtendedPropertyList.FirstOrDefault(x => x.ExtendedPropertyName == "Domain Username")?.Value;
                if (response != null)
                {
                    // The cached permissions are brought into line with the response through these
                    // helpers before the single save below.
                    localUser.UpdateUserPermissions(response.Permissions);
                    _context.Permissions.RemoveDeletedListEntities<Permission>(localUser.Permissions);
                    _context.ProcessDetachedEntities<Permission>(localUser.Permissions);
                }
            }
            // One save commits either the inserted user with its permissions or all updates to the
            // existing row.
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Same lookup pattern as for users: eager-loaded permissions, and null when no agent
        /// matches.
        /// </summary>
        private AuthenticatedAgent GetAuthenticatedAgentBy(Expression<Func<AuthenticatedAgent, bool>> predicate)
        {
            return _context.AuthenticatedAgents.Include(x => x.Permissions).FirstOrDefault(predicate);
        }
        /// <summary>
        /// Stores the agent token group first, then fetches the logged-in agent and upserts its
        /// cache row keyed by hardware key, copying the name, ids, tokens, heartbeat settings and
        /// permissions.
        /// </summary>
        private async Task UpdateLocalAuthenticatedAgent(AuthenticationResponseDto response)
        {
            await _authorisedHttpTransferConfigService.SetAgentTokenGroupAsync(response?.TokenGroup);

            var onlineAgent = await _agentRepo.GetLoggedInAgent();

            // The hardware key is the only matching field, so one cached row is kept for each key,
            // and a repeated login updates that row rather than adding another.
            var localAgent = GetAuthenticatedAgentBy(u => u.HardwareKey == onlineAgent.HardwareKey);

            if (localAgent == null)
            {
                var newLocalAgent = new AuthenticatedAgent()
                {
                    Id = Guid.NewGuid(),
                    AgentId = onlineAgent.Id,
                    Name = onlineAgent.Name,
                    HardwareKey = onlineAgent.HardwareKey,
                    Token = response?.TokenGroup.Token,
                    RefreshToken = response?.TokenGroup.Refresh,
                    HeartBeatDurationSeconds = onlineAgent.HeartBeatDuration,
                    HeartBeatMissedThreshold = onlineAgent.HeartBeatMissedThreshold
                };
                // When the response is present, each permission pair becomes a new Permission row
                // with a fresh Guid.
                if (response != null)
                {
                    foreach (var permissionPair in response.Permissions)
                    {
                        newLocalAgent.Permissions.Add(
                            new Permission() { Id = Guid.NewGuid(), ModuleName = permissionPair.Key, PermissionLevel = permissionPair.Value });
                    }
                }
                _context.AuthenticatedAgents.Add(newLocalAgent);
            }
            else
            {
                // An existing row has every field overwritten from the online agent and the
                // response.
                localAgent.AgentId = onlineAgent.Id;
                localAgent.Name = onlineAgent.Name;
                localAgent.HardwareKey = onlineAgent.HardwareKey;
                localAgent.Token = response?.TokenGroup.Token;
                localAgent.RefreshToken = response?.TokenGroup.Refresh;
                localAgent.HeartBeatDurationSeconds = onlineAgent.HeartBeatDuration;
                localAgent.HeartBeatMissedThreshold = onlineAgent.HeartBeatMissedThreshold;
                if (response != null)
                {
                    // Permissions are synchronised with the response, and removed entries are
                    // handled before saving.
                    localAgent.UpdateAgentPermissions(response.Permissions);
                    _context.Permissions.RemoveDeletedListEntities<Permission>(localAgent.Permissions);
                }
            }
            // A single save commits the new or updated agent together with its permission changes.
            await _context.SaveChangesAsync();

        }
        #endregion
    }

}
