/*
 * Carries the printer name, print template and import template chosen for a print run from a file.
 */
using Melvetor.Squid.Messaging;

namespace Torrimex.Print.PrinterApi.Model
{
    public class PrintFromFileInputModel : TorrimexBindableModelBase
    {
        public string Printer { get; set; }
        public TemplateWithImage PrintTemplate { get; set; }
        public ImportModel ImportTemplate { get; set; }
    }
}
