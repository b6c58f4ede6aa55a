/*
 * Pairs the print jobs produced by an import with error text keyed by an integer. The constructor
 * stores the references it is given without copying them.
 */
using Torrimex.Print.PrinterApi.Contract;
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Model
{
    public class FileImportResult
    {
        public IList<IPrintJob> ResultJobs { get; }
        public Dictionary<int, string> ErrorRows { get; }
        public FileImportResult(IList<IPrintJob> printJobs, Dictionary<int, string> errorRows)
        {
            ResultJobs = printJobs;
            ErrorRows = errorRows;
        }
    }
}
