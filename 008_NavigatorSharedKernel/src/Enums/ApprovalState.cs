/*
 * Approved is 0 and Rejected is implicitly 1, so a default value reads as Approved.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum ApprovalState
    {
        Approved = 0,
        Rejected
    }
}
