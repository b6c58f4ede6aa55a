/*
 * Offline is 0 and Online follows implicitly as 1, so a default value reads Offline.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum AgentOperationStatus
    {
        Offline = 0,
        Online
    }
}
