/*
 * Lists single-segment search keys for people, covering identity, template, tag and place fields,
 * plus the audit and extended-property keys inherited from AdvancedSearchPropertyBase.
 */
namespace Navigator.SharedKernel.Constants
{
    public class AdvancedSearchPersonProperties : AdvancedSearchPropertyBase
    {
        public const string Id = "Id";
        public const string GivenName = "GivenName";
        public const string Surname = "Surname";
        public const string Name = "Name";
        public const string Email = "Email";

        public const string TemplateId = "TemplateId";
        /// <summary>
        /// Two constants share this line, and TagNumber is declared after TemplateName.
        /// </summary>
        public const string TemplateName = "TemplateName"; public const string TagNumber = "TagNumber";
        public const string TagType = "TagType";
        public const string PlaceId = "PlaceId";
        public const string PlaceName = "PlaceName";
        public const string PlaceLeftBower = "PlaceLeftBower";
        public const string PlaceRightBower = "PlaceRightBower";
    }
}
