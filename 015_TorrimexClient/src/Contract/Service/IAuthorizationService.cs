using Torrimex.Client.Model.Dto.Authentication;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Service
{
    /// <summary>
    /// Login for two kinds of account: a user, by credentials or single sign-on, and an agent, by
    /// hardware key. Each kind has its own logged-in flag, refresh, logout and id getter.
    /// IsLoggedIn and the other flags report whether the token is still valid. A refresh with no
    /// argument reuses an expired token if one exists; the overload with an argument uses the given
    /// refresh token. The person id belongs to a user login and the agent id to an agent token.
    /// AllowOffline controls whether offline login is allowed.
    /// </summary>
    public interface IAuthorizationService
    {
        // Flag that indicates whether to allow offline login.
        bool AllowOffline { get; set; }

        /// <summary>
        /// Returns true if the SDK is logged in (still a valid token to use).
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Returns true if the SDK is logged in (still a valid token to use) as an agent account.
        /// </summary>
        bool IsAgentLoggedIn { get; }

        /// <summary>
        /// Returns true if the SDK is logged in (still a valid token to use) as an user account.
        /// </summary>
        bool IsUserLoggedIn { get; }

        /// <summary>
        /// Login using Single sign on.
        /// </summary>
        Task<AuthenticationResponseDto> UserSsoLogin();

        /// <summary>
        /// Log In using user credentials.
        /// </summary>
        Task<AuthenticationResponseDto> UserLogin(string usernameOrEmail, string password);

        /// <summary>
        /// Log In using user credentials.
        /// </summary>
        Task<AuthenticationResponseDto> UserLogin(ILoginCredentialsProvider credentials);

        /// <summary>
        /// Retries a login (if an expired token exists).
        /// </summary>
        Task<AuthenticationResponseDto> RefreshUserLogin();

        /// <summary>
        /// Retries a login using an refresh token.
        /// </summary>
        Task<AuthenticationResponseDto> RefreshUserLogin(string refreshToken);

        /// <summary>
        /// Log In using a hardware key.
        /// </summary>
        Task<AuthenticationResponseDto> AgentLogin(AgentLoginDto agentLoginDto);

        /// <summary>
        /// Log In using a hardware key.
        /// </summary>
        Task<AuthenticationResponseDto> AgentLogin(string hardwareKey);

        /// <summary>
        /// Retries a login (if an expired token exists).
        /// </summary>
        Task<AuthenticationResponseDto> RefreshAgentLogin();

        /// <summary>
        /// Retries a login using an refresh token.
        /// </summary>
        Task<AuthenticationResponseDto> RefreshAgentLogin(string refreshToken);

        /// <summary>
        /// Logs out the user account.
        /// </summary>
        Task UserLogout();

        /// <summary>
        /// Logs out the agent account.
        /// </summary>
        Task AgentLogout();

        /// <summary>
        /// Gets the current logged in UserId.
        /// </summary>
        Guid? GetLoggedInUserId();

        /// <summary>
        /// Gets the current logged in PersonId (used for logging in with a user account)
        /// </summary>
        Guid? GetLoggedInPersonId();

        /// <summary>
        /// Gets the current logged in AgentId (when logging in with an agent token)
        /// </summary>
        Guid? GetLoggedInAgentId();

    }
}
