/*
 * Request to export data as a PDF report, with an optional template id and untyped report data.
 */
using System;

namespace Torrimex.Client.Model.Dto.CustomReport
{
    public class CustomPdfExportDto
    {
        public Guid? TemplateId { get; set; }
        public string TemplateName { get; set; }
        public string ReportName { get; set; }
        public Object Data { get; set; }
        public string PageOrientation { get; set; }
    }
}
