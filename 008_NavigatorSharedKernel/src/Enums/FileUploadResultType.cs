/*
 * Upload outcome: Success is 0 and the default, and Error is 1.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum FileUploadResultType
    {
        Success = 0,
        Error
    }
}
