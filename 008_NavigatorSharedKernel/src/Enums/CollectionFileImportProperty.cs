/*
 * Names the column headers a collection import can use, and inherits the shared Template name from
 * the base class.
 */
namespace Navigator.SharedKernel.Enums
{
    public sealed class CollectionFileImportProperty : FileImportPropertyBase
    {
        public const string Name = "Name";

        public const string Description = "Description";
        public const string Active = "Active";
    }
}
