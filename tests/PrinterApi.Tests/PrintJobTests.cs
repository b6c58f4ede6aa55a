using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Model.Enums;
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
        private readonly PrintPipeline _pipeline = new PrintPipeline();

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
                var printer = "Zebra-" + Guid.NewGuid().ToString("N");
                await _pipeline.Printers.AddStateEntryAsync(new PrinterSettingModel { Name = printer, PrinterType = PrinterDriverType.Zebra, PrinterCommsType = PrinterCommsType.Network, PortConnectionString = "127.0.0.1:" + listener.Port });
                var template = PrintPipeline.NativeTemplate("^XA^FO20,20^FD~Sku~ ~Colour~^FS^XZ", "~Sku~", "~Colour~");
                var job = _pipeline.Jobs.Create(Model(printer, template, 2, ("Sku", "SKU-1"), ("Colour", "Red")));

                // Each label waits for a status answer the listener never gives: allow for a busy machine.
                var left = await _pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), job);

                Assert.Equal(0, left);
                Assert.Equal(2, CountOf(listener.Received, "^XA^FO20,20^FDSKU-1 Red^FS^XZ"));
            }
        }

        [Fact]
        public async Task NativeJobPrintsToMockPrinterFile()
        {
            var printer = "Mock-" + Guid.NewGuid().ToString("N");
            var marker = Guid.NewGuid().ToString("N");
            await _pipeline.Printers.AddStateEntryAsync(new PrinterSettingModel { Name = printer, PrinterType = PrinterDriverType.Mock });
            var template = PrintPipeline.NativeTemplate("LABEL ~Marker~", "~Marker~");
            var job = _pipeline.Jobs.Create(Model(printer, template, 1, ("Marker", marker)));

            var left = await _pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), job);

            Assert.Equal(0, left);
            Assert.Single(await MockPrintedAsync("LABEL " + marker, 1));
        }

        [Fact]
        public async Task SavedQueueIsPrintedByTheNextManagerOfThePrinter()
        {
            var printer = "Mock-" + Guid.NewGuid().ToString("N");
            var marker = Guid.NewGuid().ToString("N");
            await _pipeline.Printers.AddStateEntryAsync(new PrinterSettingModel { Name = printer, PrinterType = PrinterDriverType.Mock });
            var template = PrintPipeline.NativeTemplate("RESUMED ~Marker~", "~Marker~");
            var first = _pipeline.Managers.Create(printer);
            await first.AddToPrintBufferAsync(_pipeline.Jobs.Create(Model(printer, template, 1, ("Marker", marker))));
            ((IDisposable)first).Dispose();

            var next = _pipeline.Managers.Create(printer);
            await next.LoadJobsFromStateMachineAsync();

            Assert.Equal(1, next.GetPendingJobCount());
            Assert.Equal(0, await _pipeline.RunAsync(next, TimeSpan.FromSeconds(120)));
            Assert.Single(await MockPrintedAsync("RESUMED " + marker, 1));
        }

        [Fact]
        public async Task CsvFileRowsBecomeJobsWithTheirQuantities()
        {
            var printer = "Mock-" + Guid.NewGuid().ToString("N");
            var marker = Guid.NewGuid().ToString("N");
            await _pipeline.Printers.AddStateEntryAsync(new PrinterSettingModel { Name = printer, PrinterType = PrinterDriverType.Mock });
            var csv = Path.Combine(Path.GetTempPath(), marker + ".csv");
            File.WriteAllText(csv, "Sku,Colour,Qty,Ignored\nABC,\"Red, dark\",2,x\nDEF,Blue,1,y\n");
            var import = ImportModel.GetNewImportModel();
            import.MappedProperties.Add(new ImportModelMap { Key = "Sku", MapAction = MapActionTypes.PassThrough });
            import.MappedProperties.Add(new ImportModelMap { Key = "Colour", MapAction = MapActionTypes.PassThrough });
            import.MappedProperties.Add(new ImportModelMap { Key = "Qty", MapAction = MapActionTypes.Quantity });
            var input = new PrintFromFileInputModel { Printer = printer, ImportTemplate = import, PrintTemplate = PrintPipeline.NativeTemplate(marker + " ~Sku~/~Colour~", "~Sku~", "~Colour~") };
            var processor = new DirectFilePrintProcessor(_pipeline.Log, new CsvReader(), _pipeline.Jobs, null);

            var result = await processor.GeneratePrintJobsAsync(input, csv);

            Assert.Empty(result.ErrorRows);
            Assert.Equal(new[] { 2, 1 }, result.ResultJobs.Select(j => j.PrintModel.PrintQuantity));
            Assert.Equal(0, await _pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), result.ResultJobs.ToArray()));
            var printed = await MockPrintedAsync(marker, 3);
            Assert.Equal(2, printed.Count(t => t.StartsWith(marker + " ABC/Red, dark")));
            Assert.Equal(1, printed.Count(t => t.StartsWith(marker + " DEF/Blue")));
        }

        /// <summary>
        /// The labels the mock printer wrote (to C:\MockPrinter\&lt;job&gt;.txt, a relative folder
        /// off Windows) that contain the text, once there are at least the expected number.
        /// </summary>
        private static async Task<string[]> MockPrintedAsync(string text, int expected)
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            string[] printed;
            do
            {
                await Task.Delay(200);
                printed = Directory.Exists(@"C:\MockPrinter")
                    ? Directory.GetFiles(@"C:\MockPrinter").Select(File.ReadAllText).Where(t => t.Contains(text)).ToArray()
                    : new string[0];
            }
            while (printed.Length < expected && DateTime.UtcNow < deadline);

            return printed;
        }

        private static int CountOf(string text, string part)
        {
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }
    }
}
