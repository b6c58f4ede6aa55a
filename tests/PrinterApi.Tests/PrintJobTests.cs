/*
 * Runs print jobs end to end. A PrintPipeline adds a printer, either a Zebra driver talking to a
 * PrinterListener or a Mock driver that writes files. It builds native templates with placeholder
 * names and turns PrintModel objects into jobs through its job factory. PrintAsync or RunAsync
 * returns a count that must be 0 once the jobs are done, and the output is checked on the listener
 * or in the mock files. Further tests cover a queue saved by one manager and loaded by the next,
 * CSV import into jobs, and a tag distributor whose lookup fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// Print jobs through PrintJobFactory and a printer's PrintManager to a printer.
    /// </summary>
    public class PrintJobTests
    {
        /// <summary>
        /// xUnit makes a new test class instance for each test, so every test gets its own
        /// pipeline.
        /// </summary>
        private readonly PrintPipeline _pipeline = new PrintPipeline();

        /// <summary>
        /// Each name and value pair becomes a Text property whose Name and SubStringName are both
        /// the given name.
        /// </summary>
        private PrintModel Model(string printer, TemplateWithImage template, int quantity, params (string Name, string Value)[] properties)
        {
            return new PrintModel
            {
                Id = Guid.NewGuid(),
                Name = "Test label",
                Printer = printer,
                PrintTemplate = template,
                PrintType = PrintModelType.PrintSkuTag,
                PrintQuantity = quantity,
                PrintProperties = properties.Select(p => new SubstringPropertyModel { Name = p.Name, SubStringName = p.Name, DataType = TemplateDataTypes.Text, Value = p.Value }).ToList<SubstringPropertyModel>()
            };
        }

        [Fact]
        public async Task NativeJobSendsEachLabelToZplPrinter()
        {
            using (var listener = new PrinterListener())
            {
                var printer = await _pipeline.AddPrinterAsync(PrinterDriverType.Zebra, listener);
                var template = _pipeline.NativeTemplate("^XA^FO20,20^FD~Sku~ ~Colour~^FS^XZ", "~Sku~", "~Colour~");
                // Quantity 2, with ~Sku~ and ~Colour~ filled in, should send the same finished ZPL
                // twice.
                var job = _pipeline.Jobs.Create(Model(printer, template, 2, ("Sku", "SKU-1"), ("Colour", "Red")));

                // Each label waits for a status answer the listener never gives: allow for a busy machine.
                var left = await _pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), job);

                Assert.Equal(0, left);
                Assert.Equal(2, PrintPipeline.CountOf(listener.Received, "^XA^FO20,20^FDSKU-1 Red^FS^XZ"));
            }
        }

        [Fact]
        public async Task ZplPrinterWaitsForItsStatusToShowIdleBeforeTheNextLabel()
        {
            // ~HS answers as a printer gives them: three lines framed by STX/ETX; the fifth
            // field of the first line (formats in the receive buffer) is 1 while busy and 0 once
            // idle.
            const string busy = "\u0002030,0,0,0245,001,0,0,0,000,0,0,0\u0003\r\n\u0002000,0,0,0,0,2,4,0,00000000,1,000\u0003\r\n\u00021234,0\u0003\r\n";
            // The listener answers the first ~HS with busy, and the second with the same text but
            // with the fifth field set to 000, meaning idle.
            using (var listener = new PrinterListener(busy, busy.Replace("0245,001,", "0245,000,")))
            {
                var printer = await _pipeline.AddPrinterAsync(PrinterDriverType.Zebra, listener);
                var job = _pipeline.Jobs.Create(Model(printer, _pipeline.NativeTemplate("^XA^FD~Sku~^FS^XZ", "~Sku~"), 1, ("Sku", "SKU-9")));

                Assert.Equal(0, await _pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), job));

                Assert.Equal(1, PrintPipeline.CountOf(listener.Received, "^XA^FDSKU-9^FS^XZ"));
                // There are exactly two status queries, one per queued answer, so the manager kept
                // asking while the printer showed busy.
                Assert.Equal(2, listener.StatusQueries);
            }
        }

        [Fact]
        public async Task NativeJobPrintsToMockPrinterFile()
        {
            var printer = await _pipeline.AddPrinterAsync(PrinterDriverType.Mock);
            // A fresh marker makes the printed text unique, so MockPrintedAsync finds only this
            // test's output.
            var marker = Guid.NewGuid().ToString("N");
            var template = _pipeline.NativeTemplate("LABEL ~Marker~", "~Marker~");
            var job = _pipeline.Jobs.Create(Model(printer, template, 1, ("Marker", marker)));

            var left = await _pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), job);

            Assert.Equal(0, left);
            Assert.Single(await PrintPipeline.MockPrintedAsync("LABEL " + marker, 1));
        }

        [Fact]
        public async Task SavedQueueIsPrintedByTheNextManagerOfThePrinter()
        {
            var printer = await _pipeline.AddPrinterAsync(PrinterDriverType.Mock);
            var marker = Guid.NewGuid().ToString("N");
            var template = _pipeline.NativeTemplate("RESUMED ~Marker~", "~Marker~");
            var first = _pipeline.Managers.Create(printer);
            await first.AddToPrintBufferAsync(_pipeline.Jobs.Create(Model(printer, template, 1, ("Marker", marker))));
            ((IDisposable)first).Dispose();

            var next = _pipeline.Managers.Create(printer);
            // The next manager for the same printer picks up the saved job through
            // LoadJobsFromStateMachineAsync.
            await next.LoadJobsFromStateMachineAsync();

            Assert.Equal(1, next.GetPendingJobCount());
            Assert.Equal(0, await _pipeline.RunAsync(next, TimeSpan.FromSeconds(120)));
            Assert.Single(await PrintPipeline.MockPrintedAsync("RESUMED " + marker, 1));
        }

        [Fact]
        public async Task CsvFileRowsBecomeJobsWithTheirQuantities()
        {
            var printer = await _pipeline.AddPrinterAsync(PrinterDriverType.Mock);
            var marker = Guid.NewGuid().ToString("N");
            var csv = Path.Combine(Path.GetTempPath(), marker + ".csv");
            // The quoted "Red, dark" stays one field despite its comma, and the unmapped Ignored
            // column plays no part.
            File.WriteAllText(csv, "Sku,Colour,Qty,Ignored\nABC,\"Red, dark\",2,x\nDEF,Blue,1,y\n");
            var import = ImportModel.GetNewImportModel();
            import.MappedProperties.Add(new ImportModelMap { Key = "Sku", MapAction = MapActionTypes.PassThrough });
            import.MappedProperties.Add(new ImportModelMap { Key = "Colour", MapAction = MapActionTypes.PassThrough });
            import.MappedProperties.Add(new ImportModelMap { Key = "Qty", MapAction = MapActionTypes.Quantity });
            var input = new PrintFromFileInputModel { Printer = printer, ImportTemplate = import, PrintTemplate = _pipeline.NativeTemplate(marker + " ~Sku~/~Colour~", "~Sku~", "~Colour~") };
            var processor = _pipeline.Container.Resolve<IFileImportProcessorFactory>().Resolve(FileImportType.DirectFilePrint);

            var result = await processor.GeneratePrintJobsAsync(input, csv);

            Assert.Empty(result.ErrorRows);
            // Qty, mapped with the Quantity action, becomes each job's PrintQuantity: 2 for ABC
            // and 1 for DEF.
            Assert.Equal(new[] { 2, 1 }, result.ResultJobs.Select(j => j.PrintModel.PrintQuantity));
            Assert.Equal(0, await _pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), result.ResultJobs.ToArray()));
            // Three labels in all, 2 plus 1, each starting with the marker.
            var printed = await PrintPipeline.MockPrintedAsync(marker, 3);
            Assert.Equal(2, printed.Count(t => t.StartsWith(marker + " ABC/Red, dark")));
            Assert.Equal(1, printed.Count(t => t.StartsWith(marker + " DEF/Blue")));
        }

        [Fact]
        public async Task ACsvRowThatCannotBeReadIsRecordedAndTheNextRowsStillBecomeJobs()
        {
            var printer = await _pipeline.AddPrinterAsync(PrinterDriverType.Mock);
            var csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // The ABC row has one field under a two-column header, so it cannot be read.
            File.WriteAllText(csv, "Sku,Colour\nABC\nDEF,Blue\n");
            var import = ImportModel.GetNewImportModel();
            import.PassThroughAllFields = true;
            var input = new PrintFromFileInputModel { Printer = printer, ImportTemplate = import, PrintTemplate = _pipeline.NativeTemplate("~Sku~", "~Sku~") };
            var processor = _pipeline.Container.Resolve<IFileImportProcessorFactory>().Resolve(FileImportType.DirectFilePrint);

            var result = await processor.GeneratePrintJobsAsync(input, csv);

            Assert.Equal(new[] { 0 }, result.ErrorRows.Keys);
            // The error key 0 counts data rows from 0, while the one job, DEF's, is named Row 2,
            // counting from 1.
            Assert.Equal("Row 2", Assert.Single(result.ResultJobs).PrintModel.Name);
        }

        [Fact]
        public async Task AFailedItemLookupDoesNotBlockTheNextTagRequest()
        {
            // No place is set in this pipeline's settings, so the existing-item lookup throws.
            var distributor = _pipeline.Container.Resolve<ITagDistributorFactory>().CreateOnDemandTagDistributor(Model("none", null, 1), Guid.NewGuid(), 1);

            await Assert.ThrowsAsync<InvalidOperationException>(() => distributor.GetTagNumber());
            var next = distributor.GetTagNumber();
            // The second request must finish within 10 seconds rather than wait behind the failed
            // one, and it fails the same way.
            Assert.Same(next, await Task.WhenAny(next, Task.Delay(TimeSpan.FromSeconds(10))));
            await Assert.ThrowsAsync<InvalidOperationException>(() => next);
        }
    }
}
