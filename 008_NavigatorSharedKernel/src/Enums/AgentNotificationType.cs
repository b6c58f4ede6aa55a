/*
 * Agent notification kinds: update notices for agent, portal, device and rule (0 to 3), a portal
 * status request (4), and service or device reboot (5 and 6).
 */
namespace Navigator.SharedKernel.Enums
{
    public enum AgentNotificationType
    {
        AgentUpdated = 0,
        PortalUpdated = 1,
    
        PortalDeviceUpdated = 2,
        PortalRuleUpdated = 3,

        SendPortalStatus = 4,

        RebootService = 5,
        RebootDevice = 6
    }
}
