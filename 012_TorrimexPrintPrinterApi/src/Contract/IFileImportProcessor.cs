/*
 * Turns an import model and a file path into print jobs asynchronously, returning a
 * FileImportResult.
 */
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IFileImportProcessor
    {
        Task<FileImportResult> GeneratePrintJobsAsync(PrintFromFileInputModel importModel, string filePath);
    }
}
