/*
 * Exports one order to an Excel workbook that the user saves through a file dialog. The order is
 * loaded from the order repo. The SKU strategy always writes into a shared ExcelPackage, and the
 * unique-item strategy adds to the same package only when the order has unique items. The package
 * is disposed after SaveFile, so both strategies must finish before it runs.
 */
using Torrimex.Client.Contract.Repo;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.CustomExceptions;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using OfficeOpenXml;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class OrderExporter : IOrderExporter
    {
        private readonly ISkuRepo _skuRepo;
        private readonly IOrderRepo _orderRepo;
        private readonly ITagDistributorFactory _tagDistributorFactory;
        private readonly IStateMachine<OverageSettings> _overageSettingsState;

        public OrderExporter(ISkuRepo skuRepo, IOrderRepo orderRepo, ITagDistributorFactory tagDistributorFactory, IStateMachine<OverageSettings> overageSettingsState)
        {
            this._skuRepo = skuRepo;
            this._orderRepo = orderRepo;
            this._tagDistributorFactory = tagDistributorFactory;
            this._overageSettingsState = overageSettingsState;
        }

        public async Task ExportOrderAsync(Guid orderId, ExportModel exportModel)
        {
            var orderDto = await _orderRepo.GetIntegrationOrder(orderId);
            if (orderDto is null)
            {
                // A missing order stops the export before any workbook or dialog is created.
                throw new OrderExportException($"Unable to get Order Detail for specified OrderId - {orderId}");
            }

            using (var excelPackage = new ExcelPackage())
            {
                IOrderExporterStrategy orderComponentExporter;

                // Only this strategy receives the tag distributor factory and the overage settings
                // state.
                orderComponentExporter = new OrderSkuExporterStrategy(_tagDistributorFactory, this._overageSettingsState);
                await orderComponentExporter.ProcessOrderComponentAsync(exportModel, orderDto, excelPackage);
                // Check To See if the Items need to be loaded.

                if (orderDto.UniqueItems.Any())
                {
                    orderComponentExporter = new OrderUniqueItemExporterStrategy();
                    await orderComponentExporter.ProcessOrderComponentAsync(exportModel, orderDto, excelPackage);
                }

                SaveFile(excelPackage, orderDto.CustomerOrderNumber);
            }
        }

        private static void SaveFile(ExcelPackage excelPackage, string fileName)
        {
            // ShowDialog blocks until the user closes the dialog, and Cancel discards the workbook
            // without writing anything. The suggested name comes from the customer order number,
            // for example "Order - 1042 Export".
            var saveFile = new SaveFileDialog();
            saveFile.FileName = $"Order - {fileName} Export";
            saveFile.DefaultExt = ".xlsx";
            saveFile.Filter = "Excel Document (.xlsx)|*.xlsx";

            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                excelPackage.SaveAs(new FileInfo(saveFile.FileName));
            }
        }
    }
}
