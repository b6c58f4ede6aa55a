/*
 * Extends the label template summary with the URL of the template.
 */
namespace Torrimex.Client.Model.Dto.LabelTemplates
{
    public class LabelTemplateDetailDto : LabelTemplateSummaryDto
    {
        public string LabelTemplateUrl { get; set; }
    }
}
