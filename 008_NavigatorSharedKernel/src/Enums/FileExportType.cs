/*
 * Export formats: Csv is 0 and the default, and Pdf is 1.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum FileExportType
    {
        Csv = 0,
        Pdf = 1
    }
}
