/*
 * Values for completing an external-provider login: code, provider name, return URL and state.
 */
namespace Torrimex.Client.Model.Dto.Authentication
{
    public class ExternalLoginDto
    {
        public string Code { get; set; }
        public string Provider { get; set; }
        public string ReturnUrl { get; set; }
        public string State { get; set; }
    }
}
