/*
 * Names the columns a place import can carry, as constants whose values equal their names. A tag
 * is given as the TagType and TagNumber pair, and the parent is given through ParentPlace.
 */
namespace Navigator.SharedKernel.Enums
{
    public sealed class PlaceFileImportProperty : FileImportPropertyBase
    {
        public const string Name = "Name";
        public const string Description = "Description";
        public const string PlaceCode = "PlaceCode";
        public const string ExternalRef = "ExternalRef";

        public const string TagType = "TagType";
        public const string TagNumber = "TagNumber";

        public const string ParentPlace = "ParentPlace";

        public const string Priority = "Priority";
        public const string ZoneColour = "ZoneColour";
        public const string Gln = "Gln";
        public const string CurrentItemCount = "CurrentItemCount";
    }
}
