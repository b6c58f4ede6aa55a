using System.Threading.Tasks;
using Torrimex.Client.Model.Dto.Authentication;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Logs users and agents in and refreshes their tokens; shared by the online repo and the
    /// offline-backed one.
    /// </summary>
    public interface IBaseAuthenticationRepo
    {
        /// <summary>
        /// Logs a user in with a user name (or email) and password.
        /// </summary>
        Task<AuthenticationResponseDto> Login(string usernameOrEmail, string password);

        /// <summary>
        /// Logs a user in with the credentials the provider gives.
        /// </summary>
        Task<AuthenticationResponseDto> Login(ILoginCredentialsProvider credentials);

        /// <summary>
        /// Gets new user tokens for a refresh token.
        /// </summary>
        Task<AuthenticationResponseDto> RefreshLogin(string refreshToken);

        /// <summary>
        /// Logs an agent in with its hardware key.
        /// </summary>
        Task<AuthenticationResponseDto> AgentLogin(AgentLoginDto agentLoginDto);

        /// <summary>
        /// Logs an agent in with its hardware key.
        /// </summary>
        Task<AuthenticationResponseDto> AgentLogin(string hardwareKey);

        /// <summary>
        /// Gets new agent tokens for a refresh token.
        /// </summary>
        Task<AuthenticationResponseDto> RefreshAgentLogin(string refreshToken);

        /// <summary>
        /// Logs the current Windows user in by single sign-on.
        /// </summary>
        Task<AuthenticationResponseDto> SsoLogin();
    }
}
