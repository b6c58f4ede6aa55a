/*
 * Writes an "Items" worksheet with one row per unique item of the order. The table is first filled
 * with one blank row per item, and the order-level core values are applied to it. Each row then
 * gets the SKU-scoped columns from that item's extended properties combined, by
 * ExtendedPropertyId, with those of the item's SKU. The work runs inside Task.Run.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using OfficeOpenXml;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class OrderUniqueItemExporterStrategy : ExportStrategyBase
    {
        public override async Task ProcessOrderComponentAsync(ExportModel exportModel, OrderIntegrationDto orderDto, ExcelPackage excelPackage)
        {
            await Task.Run(() =>
            {
                var worksheet = excelPackage.Workbook.Worksheets.Add("Items");
                var dtSource = GenerateSourceTable(exportModel, orderDto);
                HydrateSourceTable(dtSource, HydrateCoreModel(exportModel, orderDto));

                // rowIndex follows the enumeration order of UniqueItems, which matches the rows
                // created in GenerateSourceTable, so each item fills its own row.
                var rowIndex = 0;
                foreach (var uniqueItem in orderDto.UniqueItems)
                {
                    var skuModels = HydrateModelExtendedProperties(exportModel.MappedColumns.Where(t => t.BelongsTo == ExtendedPropertyBelongsTo.Sku),
                                                                   uniqueItem.Item.ExtendedPropertyList
                                                                       .UnionOn(t => t.ExtendedPropertyId,
                                                                                uniqueItem.Item.Sku.ExtendedPropertyList).ToList());
                    HydrateSourceTable(dtSource, skuModels, rowIndex++);
                }

                worksheet.Cells.LoadFromDataTable(dtSource, true);
            });
        }

        private DataTable GenerateSourceTable(ExportModel model, OrderIntegrationDto orderDto)
        {
            var dtSource = new DataTable();

            foreach (var column in model.MappedColumns)
            {
                dtSource.Columns.Add(new DataColumn(column.ColumnName));
            }
            
            // One empty row per unique item is created up front so that rows can be addressed by
            // index.
            foreach (var _ in orderDto.UniqueItems)
            {
                dtSource.Rows.Add(dtSource.NewRow());
            }

            return dtSource;
        }

        /// <summary>
        /// Writes the values into one row only; rowIndex must be below the number of rows created
        /// for the table.
        /// </summary>
        protected void HydrateSourceTable(DataTable dtSource, IList<ExportMappedColumnValue> mappedModels, int rowIndex)
        {
            foreach (var mappedModel in mappedModels)
            {
                dtSource.Rows[rowIndex][mappedModel.ColumnName] = mappedModel.Value;
            }
        }
    }
    
}
