/*
 * Pairs a printer name with the driver type used for that printer.
 */
namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrinterSetting
    {
        public string Name { get; set; }
        public PrinterDriverType PrinterType { get; set; }
    }
}
