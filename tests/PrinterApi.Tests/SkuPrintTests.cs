/*
 * Prints SKUs fetched from the StandInServer in two ways: fast tagging turns barcodes submitted to
 * the dummy scanner into print jobs for a Zebra printer answered by a PrinterListener, and the
 * SKU-lookup file import turns CSV rows into jobs. Events from the fast-tagging service complete
 * TaskCompletionSources so the test can wait for both outcomes together. Unknown barcodes and SKU
 * numbers are refused, through OnLabelNotFound or as error rows, without stopping the known ones
 * from printing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// Printing SKUs of the (stand-in) server: fast tagging from a scanned barcode, and a CSV file
    /// whose rows look up their SKU.
    /// </summary>
    public class SkuPrintTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer _server;

        public SkuPrintTests(StandInServer server)
        {
            _server = server;
        }

        [Fact]
        public async Task FastTaggingPrintsAScannedSkuBarcodeAndRefusesAnUnknownOne()
        {
            var pipeline = await _server.PipelineAsync();
            // The first SKU from the repo supplies a real SkuNumber and BarcodeNumber to scan and
            // print.
            var sku = (await pipeline.Container.Resolve<ISkuRepo>().QuerySkus()).Items.First();
            using (var listener = new PrinterListener())
            {
                var template = pipeline.NativeTemplate("^XA^FD~SkuNumber~^FS^XZ", "~SkuNumber~");
                var printer = await pipeline.AddPrinterAsync(PrinterDriverType.Zebra, listener, template.TemplatePath);
                var service = pipeline.Container.Resolve<IFastTaggingService>();
                // TrySetResult keeps only the first event of each kind; later events are ignored
                // instead of throwing.
                var job = new TaskCompletionSource<IPrintJob>();
                var refused = new TaskCompletionSource<FastTagScan>();
                service.OnPrintJobGenerated += (sender, e) => job.TrySetResult(e.PrintJob);
                service.OnLabelNotFound += (sender, e) => refused.TrySetResult(e);
                service.SetActivePrinter(printer, template.TemplatePath);
                await service.StartServiceAsync(PrintModelType.FastTag);

                // UseDummyBarcode (App.config) makes the scanner the one that barcodes are pasted into.
                var scanner = (IDummyBarcodeScanner)pipeline.Container.Resolve<IBarcodeScannerFactory>().GetBarcodeScanner();
                // The unknown barcode goes first; the known one submitted after it must still
                // produce a job.
                scanner.SubmitBarcode("NO-SUCH-SKU");
                scanner.SubmitBarcode(sku.BarcodeNumber);
                // Waits until both a job and a refusal have arrived, or 60 seconds.
                await Task.WhenAny(Task.WhenAll(job.Task, refused.Task), Task.Delay(TimeSpan.FromSeconds(60)));
                service.StopService();

                Assert.Equal("NO-SUCH-SKU", refused.Task.Result.Barcode);
                Assert.Equal(0, await pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), job.Task.Result));
                // One label carrying the scanned SKU's number in place of ~SkuNumber~.
                Assert.Equal(1, PrintPipeline.CountOf(listener.Received, "^XA^FD" + sku.SkuNumber + "^FS^XZ"));
            }
        }

        [Fact]
        public async Task CsvSkuLookupRowsPrintTheirSkusAndUnknownOnesAreErrorRows()
        {
            var pipeline = await _server.PipelineAsync();
            var sku = (await pipeline.Container.Resolve<ISkuRepo>().QuerySkus()).Items.First();
            var printer = await pipeline.AddPrinterAsync(PrinterDriverType.Mock);
            var marker = Guid.NewGuid().ToString("N");
            var csv = Path.Combine(Path.GetTempPath(), marker + ".csv");
            // The first data row holds a real SKU number with quantity 2, the second an unknown
            // one.
            File.WriteAllText(csv, $"Code,Qty\n{sku.SkuNumber},2\nNO-SUCH-SKU,1\n");
            // The Code column is looked up by SkuNumber and the Qty column sets each job's
            // quantity.
            var import = ImportModel.GetNewImportModel();
            import.MappedProperties.Add(new ImportModelMap { Key = "Code", SourceProperty = "SkuNumber", MapAction = MapActionTypes.Lookup });
            import.MappedProperties.Add(new ImportModelMap { Key = "Qty", MapAction = MapActionTypes.Quantity });
            var input = new PrintFromFileInputModel { Printer = printer, ImportTemplate = import, PrintTemplate = pipeline.NativeTemplate(marker + " ~SkuNumber~", "~SkuNumber~") };
            var processor = pipeline.Container.Resolve<IFileImportProcessorFactory>().Resolve(FileImportType.SkuLookupAndPrint);

            var result = await processor.GeneratePrintJobsAsync(input, csv);

            // Error rows are keyed by data row counted from 0 after the header, so the unknown SKU
            // is row 1.
            Assert.Equal(new[] { 1 }, result.ErrorRows.Keys);
            Assert.Equal(2, Assert.Single(result.ResultJobs).PrintModel.PrintQuantity);
            Assert.Equal(0, await pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), result.ResultJobs.ToArray()));
            // Two labels for the found SKU, matching its Qty of 2.
            Assert.Equal(2, (await PrintPipeline.MockPrintedAsync(marker + " " + sku.SkuNumber, 2)).Length);
        }
    }
}
