/*
 * Turns each row of an imported file into its own print job. Each job has no SKU or order and
 * carries the input model's printer and template, the row's quantity, and the row's pass-through
 * properties. Reading the file, finding the quantity column and taking out substrings all come
 * from FileImportProcessorBase. A row that fails is logged and recorded under its zero-based
 * index, and the remaining rows are still processed. The result therefore holds both the jobs
 * created and the errors per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class DirectFilePrintProcessor : FileImportProcessorBase, IFileImportProcessor
    {
        public DirectFilePrintProcessor(ILogService logService,
            ICsvReader csvReader,
            IPrintJobFactory printJobFactory,
            ISubStringService substringService)
            : base(logService, csvReader, printJobFactory, substringService)
        {
        }
        public async Task<FileImportResult> GeneratePrintJobsAsync(PrintFromFileInputModel inputModel, string filePath)
        {
            Dictionary<int, string> importErrors = new Dictionary<int, string>();
            ImportModelMap quantityModel = TryGetQuantityModel(inputModel.ImportTemplate);
            IList<Dictionary<string, object>> fileData = GetFileImportData(filePath, inputModel);
            IList<IPrintJob> printJobs = new List<IPrintJob>();

            // Starts at -1 and is increased before the try, so every row, including one that
            // throws, gets its own index (0 for the first data row). This also keeps the error
            // dictionary keys unique.
            int currentIndex = -1;

            foreach (Dictionary<string, object> row in fileData.ToList())
            {
                currentIndex++;

                try
                {
                    int quantityValue = TryGetQuantityValue(quantityModel, row);
                    List<SubstringPropertyModel> passThroughProperties = GetPassthroughPropertySubstrings(row, inputModel.ImportTemplate);
                    IPrintJob printJob = GetPrintJob(inputModel, quantityValue, passThroughProperties, currentIndex);

                    if (printJob != null)
                    {
                        printJobs.Add(printJob);
                        continue;
                    }

                    // The factory returning null is treated like any other row failure and goes
                    // through the catch below.
                    throw new InvalidOperationException("Failed to create PrintJob.");
                }
                catch (Exception e)
                {
                    _logService.LogMessage($"Error parsing file {filePath} at index {currentIndex}. Exception Message {e.Message}", ErrorLevel.Error, e);
                    importErrors.Add(currentIndex, e.Message);
                }
            }

            return new FileImportResult(printJobs, importErrors);
        }

        private IPrintJob GetPrintJob(PrintFromFileInputModel inputModel, int quantityValue, List<SubstringPropertyModel> passthroughPropertySubstrings, int index)
        {

            // Names are one-based: the row at index 0 becomes "Row 1". Each job starts with zero
            // labels printed, and its target quantity comes from the row.
            PrintModel printModel = new PrintModel
            {
                Id = Guid.NewGuid(),
                Name = $"Row {index + 1}",
                Description = $"Printing Row {index + 1}",
                CurrentPrintQuantity = 0,
                ExistingItemTag = null,
                PrintProperties = passthroughPropertySubstrings,
                OrderId = null,
                Printer = inputModel.Printer,
                PrintTemplate = inputModel.PrintTemplate,
                PrintType = PrintModelType.FromFile,
                PrintQuantity = quantityValue,
                SkuSummary = null,
                UseInnerSku = false
            };

            IPrintJob printJob = _printJobFactory.Create(printModel);
            _logService.LogMessage($"Print Model :{printModel.Name} with Id {printModel.Id} assigned to Print Job {printJob}");
            return printJob;
        }
    }
}
