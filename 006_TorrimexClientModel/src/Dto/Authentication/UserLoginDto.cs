/*
 * Username and password login request for a user.
 */
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.Authentication
{
    public class UserLoginDto
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
