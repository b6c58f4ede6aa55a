/*
 * Holds the user and agent token groups side by side and answers login questions from them. A side
 * counts as logged in only when its group is set and its Token is non-empty.
 */
using Torrimex.Client.Model.Dto.Authentication;

namespace Torrimex.Client.Service
{
    public class AuthenticatedTokenPair
    {
        public TokenGroup UserTokens { get; private set; }
        public TokenGroup AgentTokens { get; private set; }

        public void SetUserTokenGroup(TokenGroup tg)
        {
            UserTokens = tg;
        }

        public void SetAgentTokenGroup(TokenGroup tg)
        {
            AgentTokens = tg;
        }

        /// <summary>
        /// True when either side is logged in, so an agent-only session still counts.
        /// </summary>
        public bool IsLoggedIn => !IsAgentTokenInvalid() || !IsUserTokenInvalid();
        public bool IsAgentLoggedIn => !IsAgentTokenInvalid();
        public bool IsUserLoggedIn => !IsUserTokenInvalid();

        public bool IsUserTokenInvalid() => UserTokens == null || IsInvalidToken(UserTokens);

        public bool IsAgentTokenInvalid() => AgentTokens == null || IsInvalidToken(AgentTokens);

        private bool IsInvalidToken(TokenGroup tg)
        {
            return string.IsNullOrEmpty(tg.Token);
        }
    }
}
