/*
 * Holds the Template column name, which every import property class that derives from this one
 * inherits.
 */
namespace Navigator.SharedKernel.Enums
{

    public abstract class FileImportPropertyBase
    {
        public const string Template = "Template";
    }
}
