/*
 * Provides shared helpers for processors that turn CSV rows into print data. Rows are read through
 * the CSV reader as one dictionary per row, and mapped properties of an import template are
 * selected by their map action to find the lookup column, the quantity column and the pass-through
 * values. A row dictionary is the input that GetPassthroughPropertySubstrings and
 * TryGetQuantityValue take. The lookup helpers throw ArgumentOutOfRangeException when the template
 * has no usable lookup mapping, while a missing quantity mapping is only logged and the quantity
 * falls back to 1.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace Torrimex.Print.PrinterApi.Implementation
{
    public abstract class FileImportProcessorBase
    {
        protected readonly IPrintJobFactory _printJobFactory;
        protected readonly ISubStringService _substringService;
        protected readonly ILogService _logService;
        private readonly ICsvReader _csvReader;

        public FileImportProcessorBase(ILogService logService, ICsvReader csvReader, IPrintJobFactory printJobFactory, ISubStringService substringService)
        {
            _logService = logService;
            _csvReader = csvReader;
            _printJobFactory = printJobFactory;
            _substringService = substringService;
        }

        /// <summary>
        /// Returns every mapping marked PassThrough, in template order, or an empty list when there
        /// are none.
        /// </summary>
        private List<ImportModelMap> TryGetPassthroughPropertyModels(ImportModel importModel)
        {
            var passthroughPropertyModels =
                importModel.MappedProperties.Where(t => t.MapAction == MapActionTypes.PassThrough).ToList();
            return passthroughPropertyModels;
        }

        /// <summary>
        /// Takes the first Lookup mapping that has a SourceProperty, so a Lookup mapping with a
        /// null SourceProperty is ignored and any later Lookup mappings are unused.
        /// </summary>
        protected ImportModelMap TryGetLookupModel(ImportModel importModel)
        {
            var skuLookupModel = importModel.MappedProperties.FirstOrDefault(t =>
                t.SourceProperty != null && t.MapAction == MapActionTypes.Lookup);

            // Throws instead of returning null, so callers never get a null lookup model back.
            if (skuLookupModel == null)
            {
                throw new ArgumentOutOfRangeException("Lookup property is not specified. Modify import template and try again.");
            }

            _logService.LogMessage($"Selected Lookup File Key: {skuLookupModel.Key}. Lookup Name: {skuLookupModel.SourceProperty}");
            return skuLookupModel;
        }

        /// <summary>
        /// Matches the mapping's SourceProperty against the public properties of dtoType, ignoring
        /// case by lowercasing both names; for example, SourceProperty "sku" matches a property
        /// named "Sku". When nothing matches, it throws.
        /// </summary>
        protected PropertyInfo TryGetLookupPropertyInfo(ImportModel importModel, ImportModelMap skuLookupModel,
            Type dtoType)
        {
            var property =
                dtoType.GetProperties().FirstOrDefault(t =>
                    t.Name.ToLower() == skuLookupModel.SourceProperty.ToLower());

            if (property == null)
            {
                throw new ArgumentOutOfRangeException(
                    $"{dtoType} Lookup Property {skuLookupModel.SourceProperty} is invalid. Modify import template and try again.");
            }

            _logService.LogMessage($"Selected {dtoType} Lookup Field: {skuLookupModel.SourceProperty} present in {dtoType}");

            return property;
        }

        protected ImportModelMap TryGetQuantityModel(ImportModel importModel)
        {
            
            // Only a Quantity mapping whose SourceProperty is blank counts. A null result is
            // allowed and makes TryGetQuantityValue use a quantity of 1.
            var qtyModel = importModel.MappedProperties.FirstOrDefault(t =>
                string.IsNullOrWhiteSpace(t.SourceProperty) && t.MapAction == MapActionTypes.Quantity);
            if (qtyModel == null)
            {
                _logService.LogMessage($"Print Quantity property is not specified, assume Qty 1");
            }
            else
            {
                _logService.LogMessage($"Print Quantity Key: {qtyModel.Key}.");
            }
            return qtyModel;
        }
        protected IList<Dictionary<string, Object>> GetFileImportData(string filePath, PrintFromFileInputModel inputModel)
        {
            // When PassThroughAllFields is set, the reader gets null in place of the list of
            // mapped keys as its column argument.
            var dict = _csvReader.GetData(filePath, inputModel.ImportTemplate.PassThroughAllFields ? null : inputModel.ImportTemplate.MappedProperties.Select(t => t.Key.ToString()));
            return dict;
        }

        /// <summary>
        /// Builds substring models for one row. With PassThroughAllFields, every column becomes a
        /// model named by its key. Each PassThrough mapping whose key is in the row then adds
        /// another model, named by its SourceProperty or else by its key. A column can therefore
        /// appear twice when both cases apply.
        /// </summary>
        protected List<SubstringPropertyModel> GetPassthroughPropertySubstrings(Dictionary<string, Object> dict, ImportModel importModel)
        {
            var passthroughPropertySubstrings = new List<SubstringPropertyModel>();

            if (importModel.PassThroughAllFields)
            {
                dict.ToList().ForEach(x =>
                {
                    passthroughPropertySubstrings.Add(new SubstringPropertyModel()
                    {
                        EpId = Guid.NewGuid(),
                        Name = x.Key.ToString(),
                        SubStringName = x.Key.ToString().AsSubstringName(),
                        IsUsed = false,
                        IsRequired = false,
                        DataType = Torrimex.Client.Model.Enums.TemplateDataTypes.String,
                        Value = x.Value.ToString()
                    });
                });
            }

            var passthroughPropertyModels = TryGetPassthroughPropertyModels(importModel);

            foreach (var item in passthroughPropertyModels)
            {
                // Mappings whose key is not in the row are skipped without any error.
                if (dict.TryGetValue(item.Key.ToString(), out var value))
                {
                    // An empty SourceProperty falls back to the key, so the substring name still
                    // comes from the column header.
                    var prop = !string.IsNullOrEmpty(item.SourceProperty)
                        ? item.SourceProperty
                        : item.Key.ToString();

                    passthroughPropertySubstrings.Add(new SubstringPropertyModel()
                    {
                        EpId = Guid.NewGuid(),
                        Name = prop,
                        SubStringName = prop.AsSubstringName(),
                        IsUsed = false,
                        IsRequired = false,
                        DataType = Torrimex.Client.Model.Enums.TemplateDataTypes.String,
                        Value = value?.ToString()
                    });
                }
            }

            return passthroughPropertySubstrings;
        }

        /// <summary>
        /// Resolves the quantity mapping from the input's template, then reads the row. The int
        /// result is returned boxed as object.
        /// </summary>
        protected object TryGetQuantityValue(PrintFromFileInputModel inputModel, Dictionary<string, Object> dict)
        {
            var qtyModel = TryGetQuantityModel(inputModel.ImportTemplate);
            return TryGetQuantityValue(qtyModel, dict);
        }

        /// <summary>
        /// A missing mapping, a missing cell or a null cell gives 1. Otherwise the cell text is
        /// parsed, so "3" gives 3. A non-numeric value such as "abc" makes TryParse write 0, so the
        /// result is 0, not 1.
        /// </summary>
        protected int TryGetQuantityValue(ImportModelMap qtyModel, Dictionary<string, Object> dict)
        {
            object qty = null;
            if (qtyModel != null)
            {
                dict.TryGetValue(qtyModel?.Key.ToString(), out qty);
            }

            int qtyInt = 1;
            if (qty == null)
            {
                qtyInt = 1;
            }
            else{
                int.TryParse(qty.ToString(), out qtyInt);
            }
            return qtyInt;

        }
    }
}
