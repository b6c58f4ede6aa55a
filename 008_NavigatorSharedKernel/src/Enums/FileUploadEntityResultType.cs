/*
 * Per-entity upload outcome: Success is 0, Error 1 and Skipped 2.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum FileUploadEntityResultType
    {
        Success = 0,
        Error,
        Skipped
    }
}
