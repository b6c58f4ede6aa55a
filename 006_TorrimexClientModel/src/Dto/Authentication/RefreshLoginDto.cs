/*
 * Request to renew a session from a refresh token; the class has no parameterless constructor.
 */
namespace Torrimex.Client.Model.Dto.Authentication
{
    public class RefreshLoginDto
    {
        public RefreshLoginDto(string refreshToken)
        {
            RefreshToken = refreshToken;
        }
        public string RefreshToken { get; set; }
    }
}
