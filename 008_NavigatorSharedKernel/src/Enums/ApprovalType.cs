/*
 * Auto is 0, so a default ApprovalType is Auto; Manual is 1.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum ApprovalType
    {
        Auto = 0,
        Manual
    }
}
