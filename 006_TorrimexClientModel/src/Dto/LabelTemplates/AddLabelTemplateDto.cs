/*
 * Request body naming and describing a label template to add.
 */
namespace Torrimex.Client.Model.Dto.LabelTemplates
{
    public class AddLabelTemplateDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
