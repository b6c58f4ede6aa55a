/*
 * Lists the column names an item import can carry, as string constants, alongside the inherited
 * Template name.
 */
namespace Navigator.SharedKernel.Enums
{
    public sealed class ItemFileImportProperty : FileImportPropertyBase
    {
        /// <summary>
        /// Each value is spelled exactly like its field name, so a header such as "UnitCost"
        /// matches UnitCost.
        /// </summary>
        public const string Name = "Name";

        public const string Description = "Description";

        public const string TagType = "TagType";
        public const string TagNumber = "TagNumber";

        public const string Person = "Person";

        public const string Place = "Place";
        public const string AssignedPlace = "AssignedPlace";

        public const string Department = "Department";

        public const string ParentItem = "ParentItem";

        public const string Multiplier = "Multiplier";

        public const string Quantity = "Quantity";

        public const string AssetNumber = "AssetNumber";

        public const string UnitCost = "UnitCost";
        
    }
}
