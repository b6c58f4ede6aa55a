/*
 * Login request for an agent, carrying only its hardware key.
 */
namespace Torrimex.Client.Model.Dto.Authentication
{
    public class AgentLoginDto
    {
        public AgentLoginDto() { }

        public AgentLoginDto(string key)
        {
            HardwareKey = key;
        }
        public string HardwareKey { get; set; }
    }
}
