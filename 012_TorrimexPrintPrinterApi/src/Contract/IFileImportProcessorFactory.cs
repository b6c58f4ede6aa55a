/*
 * Returns the import processor for a given FileImportType.
 */
using Torrimex.Print.PrinterApi.Implementation;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IFileImportProcessorFactory
    {
        IFileImportProcessor Resolve(FileImportType type);
    }
}
