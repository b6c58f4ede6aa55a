/*
 * Agent connectivity. Offline is 0, so it is the default value.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum AgentStatus
    {
        Offline,
        Online,
    }
}
