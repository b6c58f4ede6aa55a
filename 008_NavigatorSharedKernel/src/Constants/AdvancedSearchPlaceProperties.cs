/*
 * Lists single-segment search keys for places, including code, external reference, Gln, template,
 * tag and item count, plus the inherited audit and extended-property keys.
 */
namespace Navigator.SharedKernel.Constants
{
    public class AdvancedSearchPlaceProperties : AdvancedSearchPropertyBase
    {
        public const string Id = "Id";
        public const string Name = "Name";
        public const string PlaceCode = "PlaceCode";
        public const string ExternalRef = "ExternalRef";
        public const string TemplateId = "TemplateId";
        public const string TemplateName = "TemplateName";
        public const string TagNumber = "TagNumber";
        public const string TagType = "TagType";
        public const string Gln = "Gln";
        public const string Description = "Description";
        public const string CurrentItemCount = "CurrentItemCount";
    }
}
