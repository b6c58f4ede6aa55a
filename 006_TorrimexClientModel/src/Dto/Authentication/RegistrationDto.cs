/*
 * Sign-up request holding an organisation name together with a user's names, email, username and
 * password.
 */
namespace Torrimex.Client.Model.Dto.Authentication
{
    public class RegistrationDto
    {
        public string OrganisationName { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserEmail { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
