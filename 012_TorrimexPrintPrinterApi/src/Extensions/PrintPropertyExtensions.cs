/*
 * Fills a print model's list of substring properties, which print templates resolve their
 * placeholders from. Order-level and line-item fields are added or updated by their space-free
 * substring name. Scanned GS1 barcode values are written by the property's data type, and a Core
 * property is created when none of that type exists. Both paths update values in place rather than
 * adding duplicates, so calling them again refreshes the same entries. The property list is shared
 * and changed directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class PrintPropertyExtensions
    {
        /// <summary>
        /// Map order-level and line-item fields onto the print model's substring
        /// properties (keyed by substring name). A property that already exists
        /// with the same substring name gets its value replaced.
        /// </summary>
        public static void AddOrderPrintProperties(this PrintModel model, OrderSummaryDto orderDetail, ReadOrderSkuDto orderSkuDto)
        {
            // Order-level values come first, and each name is turned into a substring name; for
            // example "To Place" yields "ToPlace". If the list already holds a "ToPlace" entry,
            // only its Value is overwritten, and its DataType and flags stay as they were.
            AddUnique(model.PrintProperties, new SubstringPropertyModel { DataType = TemplateDataTypes.Text, IsRequired = false, IsUsed = false, Name = "Order Number", SubStringName = "OrderNumber".AsSubstringName(), Value = orderDetail.CustomerOrderNumber });
            AddUnique(model.PrintProperties, new SubstringPropertyModel { DataType = TemplateDataTypes.Text, IsRequired = false, IsUsed = false, Name = "To Place", SubStringName = "ToPlace".AsSubstringName(), Value = orderDetail.ToPlaceName });
            AddUnique(model.PrintProperties, new SubstringPropertyModel { DataType = TemplateDataTypes.Text, IsRequired = false, IsUsed = false, Name = "From Place", SubStringName = "FromPlace".AsSubstringName(), Value = orderDetail.FromPlaceName });
            AddUnique(model.PrintProperties, new SubstringPropertyModel { DataType = TemplateDataTypes.Text, IsRequired = false, IsUsed = false, Name = "Deliver To", SubStringName = "DeliverTo".AsSubstringName(), Value = orderDetail.DeliverToPersonName });

            // OrderProperty derives the substring name from the display name, so "Date Ordered"
            // becomes "DateOrdered". FormatValue turns each typed field into the string the
            // template receives, and the channel is passed a null format.
            AddUnique(model.PrintProperties, OrderProperty("Channel", TemplateDataTypes.Text, orderDetail.Channel.FormatValue(null)));
            // All date fields use one pattern, from the year down to the seconds with a literal T
            // between date and time, so they render the same way.
            AddUnique(model.PrintProperties, OrderProperty("Expected Arrival Date", TemplateDataTypes.Date, orderDetail.ExpectedArrivalDate.FormatValue("yyyy-MM-ddTHH:mm:ss")));
            AddUnique(model.PrintProperties, OrderProperty("Date Ordered", TemplateDataTypes.Date, orderDetail.DateOrdered.FormatValue("yyyy-MM-ddTHH:mm:ss")));
            AddUnique(model.PrintProperties, OrderProperty("Dispatched On", TemplateDataTypes.Date, orderDetail.DispatchedOn.FormatValue("yyyy-MM-ddTHH:mm:ss")));
            AddUnique(model.PrintProperties, OrderProperty("Received On", TemplateDataTypes.Date, orderDetail.ReceivedOn.FormatValue("yyyy-MM-ddTHH:mm:ss")));

            // Line-item money fields are passed the two-decimal "0.00" pattern.
            AddUnique(model.PrintProperties, OrderProperty("Unit Price Snapshot", TemplateDataTypes.Decimal, orderSkuDto.UnitPriceSnapshot.FormatValue("0.00")));
            AddUnique(model.PrintProperties, OrderProperty("Unit Cost Snapshot", TemplateDataTypes.Decimal, orderSkuDto.UnitCostSnapshot.FormatValue("0.00")));
            AddUnique(model.PrintProperties, OrderProperty("Line Discount", TemplateDataTypes.Decimal, orderSkuDto.LineDiscount.FormatValue("0.00")));

            // Line item custom fields can carry any name. Name them using the AsSubstringName
            // convention ("Serial Number" -> "SerialNumber").
            foreach (var prop in orderSkuDto.ExtendedProperties)
            {
                // Custom fields are added last. A field whose name collapses to an existing
                // substring name, such as one called "Line Discount" matching "LineDiscount",
                // overwrites that value instead of adding a second entry. Unlike the built-in
                // fields, these carry the extended property id as EpId and keep their own data
                // type.
                AddUnique(model.PrintProperties, new SubstringPropertyModel
                {
                    EpId = prop.ExtendedPropertyId,
                    DataType = prop.DataType,
                    IsRequired = false,
                    IsUsed = false,
                    Name = prop.Name,
                    SubStringName = prop.Name.AsSubstringName(),
                    Value = prop.Value
                });
            }
        }

        /// <summary>
        /// Helper that builds a print property whose substring name is derived from its name.
        /// </summary>
        private static SubstringPropertyModel OrderProperty(string name, TemplateDataTypes dataType, string value)
        {
            // The flags are fixed, so every property built here starts as not required and not
            // used.
            return new SubstringPropertyModel
            {
                DataType = dataType,
                IsRequired = false,
                IsUsed = false,
                Name = name,
                SubStringName = name.AsSubstringName(),
                Value = value
            };
        }

        /// <summary>
        /// Add a property, or overwrite the value of the property with the same
        /// substring name, keeping the list unique.
        /// </summary>
        private static void AddUnique(this IList<SubstringPropertyModel> properties, SubstringPropertyModel model)
        {
            // Matching uses exact, case-sensitive string equality on SubStringName, so
            // "OrderNumber" and "orderNumber" are different keys. When several entries share a
            // name, only the first is updated.
            var existing = properties.FirstOrDefault(x => x.SubStringName == model.SubStringName);
            if (existing != null)
            {
                existing.Value = model.Value;
            }
            else
            {
                properties.Add(model);
            }
        }

        /// <summary>
        /// Removes every space and nothing else, so "Expected Arrival Date" becomes
        /// "ExpectedArrivalDate". Tabs are kept, and a null name yields null rather than throwing.
        /// </summary>
        public static string AsSubstringName(this string name)
        {
            return name?.Replace(" ", "");
        }

        public static bool IsInternalSubstring(this SubstringPropertyTypeOptions substringPropertyType)
        {
            return substringPropertyType != SubstringPropertyTypeOptions.Internal && substringPropertyType != SubstringPropertyTypeOptions.Template;
        }

        /// <summary>
        /// Map scanned GS1 barcode Application Identifiers onto the print properties
        /// (BatchNumber / ExpirationDate / LotNumber / SerialNumber / PackagingDate /
        /// ProductionDate) so templates referencing them can resolve their placeholders.
        /// </summary>
        public static void UpdateItemPropertiesFromBarcodeAIs(this IList<SubstringPropertyModel> printProperties, Dictionary<AII, string> scannedAis)
        {
            // A null map leaves the properties untouched, and AIs not listed below are ignored.
            if (scannedAis == null) return;
            foreach (var entry in scannedAis)
            {
                // Each entry matches at most one AI branch; continue skips the remaining checks
                // once a branch has written its value.
                if (entry.Key.AI == Gs1AICode.Batch_Lot_Number)
                {
                    UpdateSgtinProperty(printProperties, TemplateDataTypes.BatchNumber, entry.Value);
                    continue;
                }

                // Only the text before the first space is kept, so a value with a trailing time
                // part loses it, and a value with no space is kept whole. A null value makes Split
                // throw, and the catch then stores the raw null.
                if (entry.Key.AI == Gs1AICode.ExpiryDate_YYMMDD)
                {
                    // Keep the date portion only.
                    try { UpdateSgtinProperty(printProperties, TemplateDataTypes.ExpirationDate, entry.Value.Split(' ')[0]); }
                    catch { UpdateSgtinProperty(printProperties, TemplateDataTypes.ExpirationDate, entry.Value); }
                    continue;
                }

                if (entry.Key.AI == Gs1AICode.LotNumber)
                {
                    UpdateSgtinProperty(printProperties, TemplateDataTypes.LotNumber, entry.Value);
                    continue;
                }

                if (entry.Key.AI == Gs1AICode.SerialNumber)
                {
                    UpdateSgtinProperty(printProperties, TemplateDataTypes.SerialNumber, entry.Value);
                    continue;
                }

                if (entry.Key.AI == Gs1AICode.PackingDate_YYMMDD)
                {
                    // Keep the date portion only.
                    try { UpdateSgtinProperty(printProperties, TemplateDataTypes.PackagingDate, entry.Value.Split(' ')[0]); }
                    catch { UpdateSgtinProperty(printProperties, TemplateDataTypes.PackagingDate, entry.Value); }
                    continue;
                }

                if (entry.Key.AI == Gs1AICode.ProductionDate_YYMMDD)
                {
                    // Keep the date portion only.
                    try { UpdateSgtinProperty(printProperties, TemplateDataTypes.ProductionDate, entry.Value.Split(' ')[0]); }
                    catch { UpdateSgtinProperty(printProperties, TemplateDataTypes.ProductionDate, entry.Value); }
                }
            }
        }

        /// <summary>
        /// Set the print property of the given data type, creating it if it does not exist yet.
        /// </summary>
        public static void UpdateSgtinProperty(IList<SubstringPropertyModel> printProperties, TemplateDataTypes dataType, string value)
        {
            // An InvalidOperationException raised while looking up or inserting is swallowed, so
            // the value is silently not written.
            try
            {
                // Lookup is by data type, not by name, so the first property of that type gets the
                // value whatever it is called.
                var model = printProperties?.FirstOrDefault(x => x.DataType == dataType);
                if (model != null)
                {
                    model.Value = value;
                }
                else
                {
                    // Otherwise a Core property named after the enum member, such as
                    // "BatchNumber", is created through SetSubstringValue. That method matches on
                    // Name, so an existing entry with that name but another data type keeps its
                    // value when the new value is empty.
                    printProperties.SetSubstringValue(value, dataType.ToString(), SubstringPropertyTypeOptions.Core, dataType);
                }
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
