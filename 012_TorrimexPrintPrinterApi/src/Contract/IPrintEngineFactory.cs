/*
 * Builds the print engine for a given template type.
 */
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IPrintEngineFactory
    {
        IPrintEngine Create(PrintTemplateType type);
    }
}
