/*
 * Upload modes, explicitly numbered 0 to 3, with CreateOrUpdate as the default value.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum FileUploadType
    {
        CreateOrUpdate = 0,
        UpdateOnly = 1,
        CreateIgnoreExisting = 2,
        Delete = 3
    }
}
