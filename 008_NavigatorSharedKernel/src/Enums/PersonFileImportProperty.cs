/*
 * Names the columns of a person import, including Id and separate Name, GivenName and Surname
 * columns. Place and AssignedPlace are two separate headers, and Template is inherited.
 */
namespace Navigator.SharedKernel.Enums
{
    public sealed class PersonFileImportProperty : FileImportPropertyBase
    {
        public const string Id = "Id";

        public const string Name = "Name";

        public const string GivenName = "GivenName";

        public const string Surname = "Surname";

        public const string TagType = "TagType";
        public const string TagNumber = "TagNumber";

        public const string Email = "Email";

        public const string Place = "Place";
        public const string AssignedPlace = "AssignedPlace";

        public const string Department = "Department";

    }
}
