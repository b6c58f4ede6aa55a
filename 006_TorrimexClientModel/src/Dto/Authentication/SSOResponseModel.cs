/*
 * Single sign-on result: an authenticated flag and a handshake token.
 */
namespace Torrimex.Client.Model.Dto.Authentication
{
    public class SSOResponseModel
    {
        public bool IsAuthenticated { get; set; }
        public string HandshakeToken { get; set; }
    }
}
