/*
 * Runs PrintQueueService against a StandInServer shared by the whole class, with each test taking
 * its own pipeline from it and printing to mock printers. TagsOf reads the tag numbers back off
 * the printed labels, and counting distinct ones shows each label got its own reserved number.
 * Order of setup matters: a saved job is resumed by StartAsync only once its printer entry exists
 * in the new pipeline, and a paused queue prints again only after its printer is added and
 * StartPausedQueuesAsync is called.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Implementation;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// The program's print queues (PrintQueueService) against the stand-in server and the mock
    /// printer: tag numbers reserved for each label, saved jobs resumed at start, paused queues
    /// started again.
    /// </summary>
    public class PrintQueueTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// IClassFixture makes xUnit build one server for the class and pass it to every test's
        /// constructor.
        /// </summary>
        private readonly StandInServer _server;

        public PrintQueueTests(StandInServer server)
        {
            _server = server;
        }

        /// <summary>
        /// The tag numbers printed after the marker on the mock printer's labels.
        /// </summary>
        public static string[] TagsOf(string[] labels, string marker)
        {
            // Keeps the 24 upper-case hex characters that follow "marker " on each label; a label
            // with no match gives an empty group and is dropped by the length check. With marker
            // abc, the label "abc 0123456789ABCDEF01234567" gives that 24-character tag.
            return labels.Select(l => Regex.Match(l, marker + " ([0-9A-F]{24})").Groups[1].Value).Where(t => t.Length == 24).ToArray();
        }

        [Fact]
        public async Task QueuedSkuJobPrintsANewReservedTagNumberOnEachLabel()
        {
            using (var pipeline = await _server.PipelineAsync())
            {
                var marker = Guid.NewGuid().ToString("N");
                var printer = await pipeline.AddPrinterAsync(PrinterDriverType.Mock);
                var model = await pipeline.SkuModelAsync(PrintModelType.PrintSkuTag, printer, pipeline.NativeTemplate(marker + " ~TagNumber~", "~TagNumber~"), 3);
                var queues = pipeline.Container.Resolve<PrintQueueService>();
                await queues.StartAsync();

                await queues.QueueAsync(pipeline.Jobs.Create(model));

                // Three labels and three distinct tags; a number reused on two labels would lower
                // the count.
                Assert.Equal(3, TagsOf(await PrintPipeline.MockPrintedAsync(marker, 3), marker).Distinct().Count());
            }
        }

        [Fact]
        public async Task SavedJobIsResumedAtStartWithOnlyTheLabelsStillOwed()
        {
            var marker = Guid.NewGuid().ToString("N");
            PrinterSettingModel printer;
            using (var before = await _server.PipelineAsync())
            {
                var name = await before.AddPrinterAsync(PrinterDriverType.Mock);
                printer = (await before.Printers.GetStateCollectionAsync()).First(p => p.Name == name);
                var model = await before.SkuModelAsync(PrintModelType.PrintSkuTag, printer.Name, before.NativeTemplate(marker + " ~TagNumber~", "~TagNumber~"), 3);
                // One of its three labels was printed before the program stopped.
                model.CurrentPrintQuantity = 1;
                // The manager saves the job, with one label already counted as printed, into the
                // printer's state, and disposing it leaves the job there for the second pipeline.
                var manager = before.Managers.Create(printer.Name);
                await manager.AddToPrintBufferAsync(before.Jobs.Create(model));
                ((IDisposable)manager).Dispose();
            }

            using (var after = await _server.PipelineAsync())
            {
                // The printer is entered again in the new pipeline before StartAsync, so the saved
                // job has a printer to resume on.
                await after.Printers.AddStateEntryAsync(printer);

                await after.Container.Resolve<PrintQueueService>().StartAsync();

                // The printer's state file, its name plus .json, is empty once the resumed job has
                // finished.
                Assert.True(await PrintPipeline.EventuallyAsync(async () => (await new StateMachine<PrintModel>(printer.Name + ".json", false).GetStateCollectionAsync()).Count == 0));
                // 3 labels minus the 1 already printed leaves 2, each with its own tag.
                Assert.Equal(2, TagsOf(await PrintPipeline.MockPrintedAsync(marker, 2), marker).Distinct().Count());
            }
        }

        [Fact]
        public async Task QueuePausedOnAFailedJobFinishesItWhenStartedAgain()
        {
            using (var pipeline = await _server.PipelineAsync())
            {
                var marker = Guid.NewGuid().ToString("N");
                // No printer has this name yet, so the job fails and its queue pauses.
                var printer = "Mock-" + Guid.NewGuid().ToString("N");
                var model = await pipeline.SkuModelAsync(PrintModelType.PrintSkuTag, printer, pipeline.NativeTemplate(marker + " ~TagNumber~", "~TagNumber~"), 1);
                var queues = pipeline.Container.Resolve<PrintQueueService>();
                IPrintManager failed = null;
                // The error event's sender is the only handle on the failed manager, so it is kept
                // to check IsPaused.
                queues.PrintManagerError += (sender, e) => failed = (IPrintManager)sender;
                await queues.StartAsync();
                await queues.QueueAsync(pipeline.Jobs.Create(model));
                // Waits until the failing queue reports itself paused.
                Assert.True(await PrintPipeline.EventuallyAsync(() => Task.FromResult(failed?.IsPaused == true)));

                await pipeline.Printers.AddStateEntryAsync(new PrinterSettingModel { Name = printer, PrinterType = PrinterDriverType.Mock });
                // With the printer now known, the paused queue is started again and prints its one
                // owed label.
                await queues.StartPausedQueuesAsync();

                Assert.Single(TagsOf(await PrintPipeline.MockPrintedAsync(marker, 1), marker));
            }
        }
    }
}
