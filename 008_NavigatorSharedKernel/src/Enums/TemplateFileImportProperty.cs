/*
 * Names the single Name column of a template import, plus the inherited Template.
 */
namespace Navigator.SharedKernel.Enums
{
    public sealed class TemplateFileImportProperty : FileImportPropertyBase
    {
        public const string Name = "Name";
    }
}
