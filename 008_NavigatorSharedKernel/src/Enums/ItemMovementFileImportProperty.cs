/*
 * Names the columns of an item movement import. It does not derive from FileImportPropertyBase, so
 * it has no Template constant.
 */
namespace Navigator.SharedKernel.Enums
{
    public sealed class ItemMovementFileImportProperty
    {
        public const string Item = "Item";
        public const string ReferenceId = "ReferenceId";
        public const string MovedOn = "MovedOn";
        public const string TagId = "TagId";
        public const string ReasonId = "ReasonId";
        public const string NewPlaceName = "NewPlaceName";
        public const string Comments = "Comments";
    }
}
