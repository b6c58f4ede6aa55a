using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// Printing a SKU's tags: each label gets a tag number reserved on the (stand-in) server.
    /// </summary>
    public class SkuPrintTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer _server;

        public SkuPrintTests(StandInServer server)
        {
            _server = server;
        }

        [Fact]
        public async Task SkuTagJobPrintsANewReservedTagNumberOnEachLabel()
        {
            var pipeline = new PrintPipeline();
            var sku = (await _server.Container.Resolve<ISkuRepo>().QuerySkus()).Items.First();
            await pipeline.State<TorrimexSetting>().AddStateEntryAsync(new TorrimexSetting { PrinterPlaceId = Guid.NewGuid() });
            var items = new ItemQueryService(_server.Container.Resolve<IItemRepo>(), pipeline.State<TorrimexSetting>(), pipeline.Log, pipeline.State<LabelTemplatePropertyMappingConfig>(), _server.Container.Resolve<IAdvancedSearchRepo>(), new QueryDefinitionService(pipeline.Log));
            var tags = new TagDistributorFactory(_server.Container.Resolve<ITagReservationRepo>(), pipeline.Config, items, pipeline.Log);
            using (var listener = new PrinterListener())
            {
                var printer = "Zebra-" + Guid.NewGuid().ToString("N");
                await pipeline.Printers.AddStateEntryAsync(new PrinterSettingModel { Name = printer, PrinterType = PrinterDriverType.Zebra, PrinterCommsType = PrinterCommsType.Network, PortConnectionString = "127.0.0.1:" + listener.Port });
                var model = new PrintModel
                {
                    Id = Guid.NewGuid(),
                    Name = sku.Name,
                    Printer = printer,
                    PrintType = PrintModelType.PrintSkuTag,
                    PrintQuantity = 3,
                    SkuSummary = sku,
                    PrintTemplate = PrintPipeline.NativeTemplate("^XA^FD~SkuNumber~^FS^RFW,H^FD~TagNumber~^FS^XZ", "~SkuNumber~", "~TagNumber~"),
                    PrintProperties = new[] { new SubstringPropertyModel { Name = "Sku Number", SubStringName = "SkuNumber", DataType = TemplateDataTypes.Text, Value = sku.SkuNumber } }.ToList<SubstringPropertyModel>()
                };
                var job = pipeline.Jobs.Create(model);
                job.TagDistributor = tags.CreateOnDemandTagDistributor(model, sku.Id, model.PrintQuantity);

                Assert.Equal(0, await pipeline.PrintAsync(printer, TimeSpan.FromSeconds(120), job));

                // Between labels the printer is also asked for its status (~HS).
                var labels = Regex.Matches(listener.Received, @"\^XA.*?\^XZ").Cast<Match>().Select(m => m.Value).ToList();
                Assert.Equal(3, labels.Count);
                Assert.All(labels, l => Assert.StartsWith("^XA^FD" + sku.SkuNumber + "^FS^RFW,H^FD", l));
                Assert.Equal(3, labels.Select(l => l.Substring(l.LastIndexOf("^FD") + 3, 24)).Where(t => t.All(Uri.IsHexDigit)).Distinct().Count());
            }
        }
    }
}
