using Torrimex.Client.Service;

namespace Torrimex.Client.EventArgs
{
    /// <summary>
    /// Raised when the user or agent login state flips; carries the tokens as they are now.
    /// </summary>
    public class AuthenticationStatusChangeEventArgs : System.EventArgs
    {
        /// <summary>
        /// The user and agent tokens after the change.
        /// </summary>
        public AuthenticatedTokenPair TokenPair { get; }

        /// <summary>
        /// True when a user or an agent is logged in.
        /// </summary>
        public bool IsLoggedIn => TokenPair?.IsLoggedIn == true;

        public AuthenticationStatusChangeEventArgs(AuthenticatedTokenPair tokenPair)
        {
            TokenPair = tokenPair;
        }
    }
}
