using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.Wpf.Services.Messaging.Message
{
    /// <summary>
    /// Tells that an export template was picked from the export template list.
    /// </summary>
    public class ExportTemplateSelectedMessage
    {
        /// <summary>
        /// The picked template.
        /// </summary>
        public ExportModel ExportTemplate { get; set; }
    }
}
