/*
 * Checks two IOrderExporterStrategy implementations that write an order into an EPPlus
 * ExcelPackage. OrderUniqueItemExporterStrategy, built directly, puts one row per unique item on
 * an "Items" sheet. OrderSkuExporterStrategy, resolved from a pipeline on the StandInServer
 * fixture, writes a sheet per SKU with one reserved tag per required label. MappedColumns fixes
 * the header order and the field each column reads, and BelongsTo picks where an extended property
 * is looked up. Headers sit in row 1, data starts at row 2, and the first empty row marks the end
 * of the data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autofac;
using Torrimex.Client.Contract.Repo;
using System.Threading.Tasks;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using OfficeOpenXml;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// An order's export to an Excel workbook, as OrderExporter builds it before saving.
    /// </summary>
    public class OrderExportTests
    {
        /// <summary>
        /// Builds a String-typed extended property. Item and SKU get the same id, so they hold
        /// values of one shared property.
        /// </summary>
        private static IntegrationExtendedProperty Property(Guid id, string name, string value)
        {
            return new IntegrationExtendedProperty { ExtendedPropertyId = id, ExtendedPropertyName = name, ExtendedPropertyDataType = "String", ExtendedPropertyValue = value };
        }

        [Fact]
        public async Task UniqueItemsExportOneRowEachWithOrderAndPropertyColumns()
        {
            var colour = Guid.NewGuid();
            var order = new OrderIntegrationDto { Id = Guid.NewGuid(), CustomerOrderNumber = "PO-77" };
            // The first item has its own Red over a Grey SKU. The second has no value of its own
            // and a Blue SKU.
            foreach (var (itemColour, skuColour) in new[] { ("Red", "Grey"), ((string)null, "Blue") })
            {
                var sku = new SkuIntegrationDto { Id = Guid.NewGuid(), SkuNumber = "SKU-" + skuColour };
                sku.ExtendedPropertyList.Add(Property(colour, "Colour", skuColour));
                var item = new ItemIntegrationDto { Id = Guid.NewGuid(), Sku = sku };
                if (itemColour != null)
                {
                    item.ExtendedPropertyList.Add(Property(colour, "Colour", itemColour));
                }

                order.UniqueItems.Add(new OrderIntegrationItemDto { Item = item });
            }

            var export = new ExportModel
            {
                MappedColumns = new ObservableCollection<ExportMappedColumn>
                {
                    new ExportMappedColumn { ColumnName = "Order", MappedField = new ObjectFlatProperty("Order", "CustomerOrderNumber") },
                    new ExportMappedColumn { ColumnName = "Colour", MappedField = new ObjectFlatProperty("Colour", "Colour"), BelongsTo = ExtendedPropertyBelongsTo.Sku }
                }
            };
            // The workbook is saved to a temp file and reopened, so the assertions read what a
            // saved file holds.
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx"));
            IOrderExporterStrategy strategy = new OrderUniqueItemExporterStrategy();

            using (var package = new ExcelPackage())
            {
                await strategy.ProcessOrderComponentAsync(export, order, package);
                package.SaveAs(file);
            }

            using (var package = new ExcelPackage(file))
            {
                var sheet = package.Workbook.Worksheets["Items"];
                // Row 1 holds each mapped column's ColumnName in the order given.
                Assert.Equal(new object[] { "Order", "Colour" }, new[] { sheet.Cells[1, 1].Value, sheet.Cells[1, 2].Value });
                // The item's own value wins over its SKU's; an item without one takes the SKU's.
                Assert.Equal(new object[] { "PO-77", "Red" }, new[] { sheet.Cells[2, 1].Value, sheet.Cells[2, 2].Value });
                Assert.Equal(new object[] { "PO-77", "Blue" }, new[] { sheet.Cells[3, 1].Value, sheet.Cells[3, 2].Value });
                // Only two items were added, so row 4 is empty.
                Assert.Null(sheet.Cells[4, 1].Value);
            }
        }
    }

    /// <summary>
    /// An order's SKU lines exported with tag numbers reserved on the (stand-in) server.
    /// </summary>
    public class OrderSkuExportTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer _server;

        public OrderSkuExportTests(StandInServer server)
        {
            _server = server;
        }

        [Fact]
        public async Task EachSkuLineGetsASheetWithOneReservedTagPerRequiredLabel()
        {
            var pipeline = await _server.PipelineAsync();
            // The first two SKUs the server returns supply real ids for tag reservation.
            var skus = (await pipeline.Container.Resolve<ISkuRepo>().QuerySkus()).Items.Take(2).ToList();
            var order = new OrderIntegrationDto { Id = Guid.NewGuid(), CustomerOrderNumber = "PO-88" };
            for (var i = 0; i < skus.Count; i++)
            {
                // RequiredCount is 3 for the first line and 2 for the second, with PackSequence
                // following the line order.
                order.Skus.Add(new OrderIntegrationSkuDto { Sku = new SkuIntegrationDto { Id = skus[i].Id, SkuNumber = skus[i].SkuNumber }, RequiredCount = 3 - i, PackSequence = i });
            }

            var export = new ExportModel
            {
                MappedColumns = new ObservableCollection<ExportMappedColumn>
                {
                    new ExportMappedColumn { ColumnName = "Tag", MappedField = new ObjectFlatProperty("Tag", "Export_TagNumber") },
                    new ExportMappedColumn { ColumnName = "Order", MappedField = new ObjectFlatProperty("Order", "CustomerOrderNumber") },
                    new ExportMappedColumn { ColumnName = "SKU", MappedField = new ObjectFlatProperty("SKU", "Sku.SkuNumber"), BelongsTo = ExtendedPropertyBelongsTo.Sku }
                }
            };
            // Resolved from the container because this strategy reserves tag numbers on the
            // server.
            IOrderExporterStrategy strategy = pipeline.Container.Resolve<OrderSkuExporterStrategy>();

            using (var package = new ExcelPackage())
            {
                await strategy.ProcessOrderComponentAsync(export, order, package);

                // One sheet per line, named by SKU number, in the order of the lines.
                Assert.Equal(skus.Select(s => s.SkuNumber), package.Workbook.Worksheets.Select(w => w.Name));
                for (var i = 0; i < skus.Count; i++)
                {
                    var sheet = package.Workbook.Worksheets[skus[i].SkuNumber];
                    // For i = 0 this reads rows 2 to 4; for i = 1, rows 2 to 3.
                    var rows = Enumerable.Range(2, 3 - i).Select(r => (Tag: sheet.Cells[r, 1].Text, Order: sheet.Cells[r, 2].Text, Sku: sheet.Cells[r, 3].Text)).ToList();
                    Assert.All(rows, r => Assert.Equal(("PO-88", skus[i].SkuNumber), (r.Order, r.Sku)));
                    // As many distinct 24-character tags as labels required shows each label got
                    // its own reserved tag.
                    Assert.Equal(3 - i, rows.Select(r => r.Tag).Where(t => t.Length == 24).Distinct().Count());
                    // The row after the data is empty: row 5 on the first sheet and row 4 on the
                    // second.
                    Assert.Equal("", sheet.Cells[5 - i, 1].Text);
                }
            }
        }

        [Fact]
        public async Task TwoLinesOfOneSkuShareItsSheet()
        {
            var pipeline = await _server.PipelineAsync();
            var sku = (await pipeline.Container.Resolve<ISkuRepo>().QuerySkus()).Items.First();
            var order = new OrderIntegrationDto { Id = Guid.NewGuid(), CustomerOrderNumber = "PO-89" };
            for (var i = 0; i < 2; i++)
            {
                // Both lines name the same SKU and need 2 labels each.
                order.Skus.Add(new OrderIntegrationSkuDto { Sku = new SkuIntegrationDto { Id = sku.Id, SkuNumber = sku.SkuNumber }, RequiredCount = 2, PackSequence = i });
            }

            var export = new ExportModel
            {
                MappedColumns = new ObservableCollection<ExportMappedColumn>
                {
                    new ExportMappedColumn { ColumnName = "Tag", MappedField = new ObjectFlatProperty("Tag", "Export_TagNumber") }
                }
            };
            IOrderExporterStrategy strategy = pipeline.Container.Resolve<OrderSkuExporterStrategy>();

            using (var package = new ExcelPackage())
            {
                await strategy.ProcessOrderComponentAsync(export, order, package);

                var sheet = Assert.Single(package.Workbook.Worksheets);
                Assert.Equal("Tag", sheet.Cells[1, 1].Text);
                // Rows 2 to 5 hold 2 + 2 tags on the single shared sheet, and row 6 is empty.
                Assert.All(Enumerable.Range(2, 4), r => Assert.Equal(24, sheet.Cells[r, 1].Text.Length));
                Assert.Equal("", sheet.Cells[6, 1].Text);
            }
        }
    }
}
