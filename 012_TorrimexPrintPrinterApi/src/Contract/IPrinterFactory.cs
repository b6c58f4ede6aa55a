/*
 * Resolves a printer by name asynchronously and looks up SATO port info by driver name.
 */
using SATOPrinterAPI.Driver;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IPrinterFactory
    {
        Task<ITorrimexPrinter> ResolveAsync(string printerName);
        PortInfo GetSatoPortInfoByDriverName(string driverName);
    }
}
