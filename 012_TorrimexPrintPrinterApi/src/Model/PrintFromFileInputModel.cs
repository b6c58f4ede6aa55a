using Melvetor.Squid.Messaging;
using Melvetor.Squid.Messaging.MessageTypes;
using Torrimex.Print.PrinterApi.Utilities;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    /// Input for printing from a file: target printer, print template and import data.
    /// </summary>
    public class PrintFromFileInputModel : TorrimexBindableModelBase
    {
        public string Printer { get; set; }
        public TemplateWithImage PrintTemplate { get; set; }
        public ImportModel ImportTemplate { get; set; }
    }
}
