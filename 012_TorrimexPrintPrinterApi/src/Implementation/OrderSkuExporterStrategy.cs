/*
 * Builds Excel worksheets for an order with one row per tag number, taking the tag numbers from
 * the tag distributor and filling the other columns from the order, the SKU line, the SKU's
 * extended properties and the order-SKU extended properties. When overages are requested, the
 * overage settings are read once per order, and each line asks for extra tags computed either by
 * percentage or by quantity ranges. Lines are processed in PackSequence order. The rows are then
 * either merged into one sheet named after the customer order number, or written to a sheet per
 * item number, where later lines are appended below earlier ones.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using OfficeOpenXml;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class OrderSkuExporterStrategy : ExportStrategyBase
    {
        /// <summary>
        /// Supplies the tag numbers for each SKU line; the count it returns decides how many rows
        /// that line gets.
        /// </summary>
        private readonly ITagDistributorFactory _tagDistributorFactory;
        /// <summary>
        /// Source of the overage settings; only its first entry is used.
        /// </summary>
        private readonly IStateMachine<OverageSettings> _overageSettingsState;

        public OrderSkuExporterStrategy(ITagDistributorFactory tagDistributorFactory,
                                        IStateMachine<OverageSettings> overageSettingsState)
        {
            this._tagDistributorFactory = tagDistributorFactory;
            _overageSettingsState = overageSettingsState;
        }

        /// <summary>
        /// The overage settings are fetched once here and shared by every line of the order, so
        /// each line's overage uses the same rule.
        /// </summary>
        public override async Task ProcessOrderComponentAsync(ExportModel exportModel, OrderIntegrationDto orderDto, ExcelPackage excelPackage)
        {
            OverageSettings overageSettings = null;
            if (exportModel.IncludeOverages)
            {
                var overageSettingsLst = await _overageSettingsState.GetStateCollectionAsync();
                // A null or empty collection leaves overageSettings null, which makes
                // GetOverageQty return 0 for every line.
                overageSettings = overageSettingsLst?.FirstOrDefault();
            }

            if (exportModel.SingleSpreadsheet)
            {
                await MapOrderToSingleWorksheet(exportModel, orderDto, excelPackage, overageSettings);
            }
            else
            {
                await MapOrderToMultipleWorksheets(exportModel, orderDto, excelPackage, overageSettings);
            }
        }

        private async Task MapOrderToMultipleWorksheets(ExportModel exportModel, OrderIntegrationDto orderDto, ExcelPackage excelPackage, OverageSettings overageSettings)
        {
            // The PackSequence order decides both the row order and which line creates a sheet
            // when several share an item number.
            foreach (var orderSkuLine in orderDto.Skus.OrderBy(o => o.PackSequence))
            {
                var dtSource = await GetDataSource(orderSkuLine, exportModel, orderDto, overageSettings);
                // The sheet is named after the item number; a later line with the same item number
                // appends its rows below the rows already on that sheet.
                var worksheet = excelPackage.Workbook.Worksheets[orderSkuLine.Sku.SkuNumber];
                // A sheet that exists but has no used cells (Dimension null) is treated like a new
                // one, so the header row is written exactly once per sheet.
                if (worksheet == null || worksheet.Dimension == null)
                {
                    worksheet = worksheet ?? excelPackage.Workbook.Worksheets.Add(orderSkuLine.Sku.SkuNumber);
                    worksheet.Cells.LoadFromDataTable(dtSource, true);
                }
                else
                {
                    // Appends without a header, starting on the row after the last used one; for
                    // example, if the last used row is 11, the new rows start at row 12 in column
                    // 1.
                    worksheet.Cells[worksheet.Dimension.End.Row + 1, 1].LoadFromDataTable(dtSource, false);
                }
            }
        }

        private async Task MapOrderToSingleWorksheet(ExportModel exportModel, OrderIntegrationDto orderDto, ExcelPackage excelPackage, OverageSettings overageSettings)
        {
            DataTable combinedDtSource = null;
            foreach (var orderSkuLine in orderDto.Skus.OrderBy(o => o.PackSequence))
            {
                var dtSource = await GetDataSource(orderSkuLine, exportModel, orderDto, overageSettings);
                if (combinedDtSource == null)
                {
                    combinedDtSource = dtSource;
                }
                else
                {
                    // Every table is built from the same MappedColumns, so the schemas match; with
                    // no primary key set, Merge appends the rows of later lines below the earlier
                    // ones.
                    combinedDtSource.Merge(dtSource);
                }
            }

            // A sheet with this name is reused if it exists, and the combined rows are written
            // from its top-left cell with a header row.
            var worksheet = excelPackage.Workbook.Worksheets[orderDto.CustomerOrderNumber];
            if (worksheet == null)
            {
                worksheet = excelPackage.Workbook.Worksheets.Add(orderDto.CustomerOrderNumber);
            }
            worksheet.Cells.LoadFromDataTable(combinedDtSource, true);
        }

        /// <summary>
        /// Requests RequiredCount plus overage tags, builds one row per tag, then fills the rows in
        /// four passes: order core values, SKU-line core values, SKU extended properties and
        /// order-SKU extended properties.
        /// </summary>
        private async Task<DataTable> GetDataSource(OrderIntegrationSkuDto orderSkuLine, ExportModel exportModel, OrderIntegrationDto orderDto, OverageSettings overageSettings)
        {
            int additionalTagsRequiredForTOverage = 0;
            if (exportModel.IncludeOverages)
            {
                additionalTagsRequiredForTOverage= GetOverageQty(overageSettings, orderSkuLine.RequiredCount);
            }
            // RequiredCount is cast to int here, which drops any fraction (10.7 becomes 10), while
            // the overage is computed from the unrounded value.
            var tags = await _tagDistributorFactory.GetTagNumberList(orderSkuLine.Sku.Id, (int)orderSkuLine.RequiredCount + additionalTagsRequiredForTOverage);
            if (tags == null)
            {
                throw new CustomExceptions.OrderExportException(string.Format("Unable to get request tags for OrderId - {0} , Sku - {1}", orderDto.Id, orderSkuLine.Sku?.Id));
            }
            var dtSource = GenerateSourceTable(exportModel, tags);

            HydrateSourceTable(dtSource, HydrateCoreModel(exportModel, orderDto));

            var childCoreModel = HydrateChildCoreModel(exportModel.MappedColumns.Where(t => t.BelongsTo == ExtendedPropertyBelongsTo.Sku), orderSkuLine);
            HydrateSourceTable(dtSource, childCoreModel);

            var skuModels = HydrateModelExtendedProperties(exportModel.MappedColumns.Where(t => t.BelongsTo == ExtendedPropertyBelongsTo.Sku),
                                                           orderSkuLine.Sku.ExtendedPropertyList);
            HydrateSourceTable(dtSource, skuModels);

            // Unlike the Sku filters, which do not match a null BelongsTo, this one compares a
            // null BelongsTo as the enum's default value.
            var orderModels = HydrateModelExtendedProperties(
                exportModel.MappedColumns.Where(t => t.BelongsTo.GetValueOrDefault() == ExtendedPropertyBelongsTo.Order),
                orderSkuLine.OrderSkuExtendedProperties.Select(t => t.ExtendedProperty).ToList());
            HydrateSourceTable(dtSource, orderModels);

            return dtSource;
        }

        /// <summary>
        /// Creates a column for every mapped column and one row per tag, with only the tag column
        /// set; the other cells are left for the hydrate passes.
        /// </summary>
        private static DataTable GenerateSourceTable(ExportModel model, IList<string> tags)
        {
            var dtSource = new DataTable();

            foreach (var column in model.MappedColumns)
            {
                // DataColumnCollection rejects a repeated column name, so two mapped columns with
                // the same ColumnName make this throw.
                dtSource.Columns.Add(new DataColumn(column.ColumnName));
            }

            // The template must map the Export_TagNumber field; otherwise the export fails here,
            // even when the tag list is empty.
            var tagColumn = model.MappedColumns.FirstOrDefault(x => x.MappedField.PropertyPath == "Export_TagNumber");
            if (tagColumn == null)
                throw new CustomExceptions.OrderExportException("The provided template does not bind Export_TagNumber. Fix and try again.");

            foreach (var tag in tags)
            {
                var row = dtSource.NewRow();
                row[tagColumn.ColumnName] = tag;
                dtSource.Rows.Add(row);
            }

            return dtSource;
        }
        /// <summary>
        /// Returns the number of extra tags for a line; a null setting, a null or unlisted
        /// OverageType, or any exception inside gives 0.
        /// </summary>
        private int GetOverageQty(OverageSettings overageSettings, double requiredQty)
        {
            try
            {
                 if (overageSettings != null)
                {
                    if (overageSettings.OverageType != null)
                    {
                        switch (overageSettings.OverageType)
                        {
                            case OverageType.Percentage:
                                if (overageSettings.Percentage > 0)
                                {
                                    //Calculate Percentage overage
                                    int calculatedOverageValue = (int)System.Math.Ceiling(requiredQty * (overageSettings.Percentage / 100));
                                    return calculatedOverageValue;
                                }
                                else
                                {
                                    return 0;
                                }

                            case OverageType.Range:
                                if (overageSettings.Ranges == null || !overageSettings.Ranges.Any())
                                {
                                    return 0;
                                }
                                // Both bounds are inclusive, and if ranges overlap the first
                                // matching range in list order wins.
                                var range = overageSettings.Ranges.FirstOrDefault(x => requiredQty >= x.StartQty && requiredQty <= x.EndQty);
                                if (range != null)
                                {
                                    return range.ExtraQty;
                                }

                                //Calculate the nearest range if the required quantity falls outside of the range
                                var rangesAbove = overageSettings.Ranges.Where(x => requiredQty > x.EndQty);
                                // rangesAbove holds ranges that end before the quantity, and
                                // rangesBelow holds ranges that start after it; reaching this
                                // point means no range contains the quantity.
                                var rangesBelow = overageSettings.Ranges.Where(x => requiredQty < x.StartQty);

                                if (!rangesAbove.Any() && rangesBelow.Any())
                                {
                                    //Give the overage of the lowest range
                                    var closestRangeBelow = rangesBelow.OrderBy(x => x.StartQty).First();
                                    return closestRangeBelow.ExtraQty;
                                }

                                if (rangesAbove.Any() && !rangesBelow.Any())
                                {
                                    //Give the overage of the highest range
                                    var closestRangeAbove = rangesAbove.OrderBy(x => x.EndQty).Last();
                                    return closestRangeAbove.ExtraQty;
                                }

                                //Calculate the difference between the start quantity of the range below and the end quantity of the range above
                                var minStartQty = rangesBelow.Min(x => x.StartQty);
                                var maxEndQty = rangesAbove.Max(x => x.EndQty);

                                if (minStartQty - requiredQty <= requiredQty - maxEndQty)
                                {
                                    var extraQty = overageSettings.Ranges.FirstOrDefault(x => x.StartQty == minStartQty).ExtraQty;
                                    return extraQty;
                                }
                                else
                                {
                                    var extraQty = overageSettings.Ranges.FirstOrDefault(x => x.EndQty == maxEndQty).ExtraQty;
                                    return extraQty;
                                }

                            default:
                                break;
                        }

                    }
                }
            }
            catch
            {

            }
            // Reached for missing settings, an unlisted overage type, or an exception swallowed by
            // the catch above.
            return 0;
        }

    }
}
