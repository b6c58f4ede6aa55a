using Torrimex.Client.Model.Dto.InboundIntegrations;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Torrimex.Common.Utilities;
using Torrimex.Print.PrinterApi.Constants;
using Torrimex.Print.PrinterApi.Extensions;
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ItemExt = Torrimex.Client.Model.Utilities.ExtendedPropertyExtensions;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    /// Extension helpers that read, set and format DTO properties by name, build per-tag mapping
    /// dictionaries from label template mappings, and turn print properties into bulk upload
    /// records.
    /// </summary>
    public static class ClientDtoExtensions
    {
        /// <summary>
        /// Attempts to lookup the 'dot notation' property of a SkuDetailDto and return it's string value.
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="propName">example: 'SkuNumber'</param>
        public static string GetPropertyValue(this SkuDetailDto dto, string propName)
        {
            // Returns an empty string when no declared property has the exact, case-sensitive name
            // or when its value is null.
            var value = string.Empty;

            var type = typeof(SkuDetailDto);
            var properties = type.GetAllDeclaredProperties();
            // get
            var propNameInfo = properties.FirstOrDefault(p => p.Name == propName);
            // if found, set value
            if (propNameInfo != default(PropertyInfo))
            {
                value = propNameInfo.GetValue(dto)?.ToString() ?? string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Attempts to lookup the 'dot notation' property of a ItemDetailDto and return it's string value.
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="propName">example: 'LastSeenDate'</param>
        public static string GetPropertyValue(this ItemDetailDto dto, string propName)
        {
            var value = string.Empty;

            var type = typeof(ItemDetailDto);
            var properties = type.GetAllDeclaredProperties();
            // get
            var propNameInfo = properties.FirstOrDefault(p => p.Name == propName);
            // if found, set value
            if (propNameInfo != default(PropertyInfo))
            {
                value = propNameInfo.GetValue(dto)?.ToString() ?? string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Find the first matching property in a DTO that is not empty, rather than trying to find
        /// a specific property by name. As an example, we can try and retrieve ItemNumber from an Item,
        /// if it is not available (because Item relationship has not been loaded), we can fallback to
        /// TagNumber instead.
        /// </summary>
        public static string GetPropertyValue<T>(this T dto, params string[] propNames) where T : class
        {
            return GetPropertyValue(dto, null, propNames);
        }

        /// <summary>
        /// Find the first matching property in a DTO that is not empty, rather than trying to find
        /// a specific property by name. As an example, we can try and retrieve ItemNumber from an Item,
        /// if it is not available (because Item relationship has not been loaded), we can fallback to
        /// TagNumber instead.
        ///
        /// Optionally also pass a format string that should be applied to the value. As an example,
        /// to format a DateTime.
        /// </summary>
        public static string GetPropertyValue<T>(this T dto, string format, string[] propNames) where T : class
        {
            var value = string.Empty;

            foreach (var propName in propNames)
            {
                var val = ExtendedPropertyHelpers.EvaluateDtoProperty(dto, propName);
                value = val?.ToString() ?? "";
                // When evaluation hands back the property name itself, the name did not resolve,
                // so it counts as empty and the next candidate is tried.
                if (value == propName)
                {
                    value = string.Empty;
                }
                else if (!string.IsNullOrEmpty(value))
                {
                    // Formatting uses the original typed value rather than its string, so dates
                    // and numbers honour the format specification.
                    value = ApplyFormat(val, value, format);
                    break; // exit the loop as soon as we have a success
                }
            }

            return value;
        }

        /// <summary>
        /// Directly format an arbitrary value using the same rules that GetPropertyValue applies.
        /// Useful when the raw value comes from a source other than a DTO property (e.g. latest
        /// routine task ExtraProperties on an Item).
        /// </summary>
        public static string FormatValue(object rawValue, string format)
        {
            // Null gives an empty string rather than reaching ApplyFormat, matching what
            // GetPropertyValue returns for a missing value.
            if (rawValue == null) return string.Empty;
            var unformatted = rawValue.ToString() ?? "";
            return ApplyFormat(rawValue, unformatted, format);
        }

        /// <summary>
        /// Format an eval'd property value using a string format specification.
        /// Falls back to the raw (unformatted) string representation when no format is
        /// requested, or when the underlying value is not formattable.
        /// </summary>
        private static string ApplyFormat(object rawValue, string unformatted, string format)
        {
            if (string.IsNullOrEmpty(format) || rawValue == null)
            {
                return unformatted;
            }

            try
            {
                if (rawValue is DateTimeOffset dto)
                {
                    // Normalise DateTimeOffset to UTC so the Z suffix is accurate regardless of
                    // where the offset was recorded.
                    return dto.UtcDateTime.ToString(format) + "z";
                }

                if (rawValue is DateTime dt)
                {
                    // Values with Kind=Unspecified are treated as local time, then everything is
                    // converted to UTC before formatting so the Z suffix is accurate.
                    if (dt.Kind == DateTimeKind.Unspecified)
                        dt = DateTime.SpecifyKind(dt, DateTimeKind.Local);

                    // Local and Unspecified values are shifted to UTC here, so a missing Kind
                    // changes the printed time by the machine's offset.
                    return dt.ToUniversalTime().ToString(format) + "z";
                }

                if (rawValue is IFormattable formattable)
                {
                    // Numbers and other formattable values use the current culture, so decimal
                    // separators follow the machine settings.
                    return formattable.ToString(format, CultureInfo.CurrentCulture);
                }
            }
            catch (FormatException)
            {
                // Invalid format string — fall back to raw value.
            }

            return unformatted;
        }

        /// <summary>
        /// Attempts set the 'dot notation' property of a AddItemDto.
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="propName">example: 'TagNumber'</param>
        /// <param name="value"></param>
        public static void SetPropertyValue(this AddItemDto dto, string propName, object value)
        {
            var type = typeof(AddItemDto);
            var properties = type.GetAllDeclaredProperties();
            // get
            var propNameInfo = properties.FirstOrDefault(p => p.Name == propName);
            // if found, set value
            if (propNameInfo != default(PropertyInfo))
            {
                // The value must already match the property type; a mismatch throws out of this
                // method, unlike SetPropertiesFromSubstrings which swallows it.
                propNameInfo.SetValue(dto, value);
            }
        }

        public static object GetPropValue(this PropertyInfo prop, SubstringPropertyModel subProp)
        {
            return prop.GetPropValue(subProp.Value);
        }

        public static object GetPropValue(this PropertyInfo prop, string stringValue)
        {
            // Converts the substring text to the property's own type with its TypeDescriptor
            // converter; invalid text throws, and the caller catches it.
            var converter = TypeDescriptor.GetConverter(prop.PropertyType);
            return converter.ConvertFromString(stringValue);
        }

        /// <summary>
        /// Copies each substring value onto the same-named property of the DTO. A failure on one
        /// property skips only that property, and the outer catch keeps any error from reaching the
        /// caller.
        /// </summary>
        public static void SetPropertiesFromSubstrings<T>(this T dto, IList<SubstringPropertyModel> subProperties, Dictionary<string, string> mappingValues, Dictionary<string, FileImportConfig> importconfig = null) where T : class
        {
            if (importconfig == null)
            {
                importconfig = new Dictionary<string, FileImportConfig>();
            }
            try
            {
                var type = typeof(T);
                var properties = type.GetAllDeclaredProperties();
                foreach (var subProp in subProperties)
                {
                    // find matching dto property
                    var propNameInfo = properties.FirstOrDefault(p => p.Name == subProp.Name);

                    // if found, set value
                    if (propNameInfo != default(PropertyInfo))
                    {
                        //check to see if property has been configured to be overridable
                        try
                        {
                            //get the parsed sub string prop value
                            var propValue = propNameInfo.GetPropValue(subProp);

                            //Old file based import expects tagnumber not Tag Number which was a text bug.
                            //This check allows us to correct that but maintain legacy file templates which use Tag Number as the mapped field value
                            var propertyNameOrigAssumption = propNameInfo.Name == "Tag Number" ? "TagNumber" : propNameInfo.Name;

                            importconfig.TryGetValue(propertyNameOrigAssumption, out var propConfig);
                            //Default behaviour. Property may not exist in the config
                            if (propConfig == null)
                            {
                                propConfig = new FileImportConfig
                                {
                                    PropertyName = propertyNameOrigAssumption,
                                };
                            }
                            //apply the Mapping Value, if it exists isn't blank and the property in overridable
                            if (propConfig.Overridable && mappingValues.TryGetValue(propConfig.PropertyName, out var mappingPropertyValue))
                            {
                                propValue = mappingPropertyValue;
                            }

                            propNameInfo.SetValue(dto, propValue);
                        }
                        catch
                        {
                            //carry on
                        }
                    }
                }
            }
            catch
            {
                //carry on
            }
        }

        /// <summary>
        /// Case-insensitive set of every public string constant in both substring property classes,
        /// used to decide whether a mapped key is a core property or an extended one.
        /// </summary>
        private static readonly HashSet<string> _corePropertyNames = new HashSet<string>(
            typeof(CoreSubstringProperties).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(f => f.IsLiteral && !f.IsInitOnly && f.FieldType == typeof(string))
                .Select(f => (string)f.GetRawConstantValue())
            .Concat(
                typeof(ItemSubstringProperties).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                    .Where(f => f.IsLiteral && !f.IsInitOnly && f.FieldType == typeof(string))
                    .Select(f => (string)f.GetRawConstantValue())
            ),
            StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Adds extended property values to the DTO's ItemExtendedPropertyList. It does nothing
        /// when the DTO has no such property or the list is null. SKU-level extended properties are
        /// skipped.
        /// </summary>
        public static void SetItemExtendedPropertiesFromSubstrings<T>(
            this T dto,
            IEnumerable<SubstringPropertyModel> properties,
            Dictionary<string, string> mappingValues,
            Dictionary<string, FileImportConfig> importConfig,
            ItemDetailDto itemDetail = null) where T : class
        {
            var dtoType = typeof(T);
            var extPropListInfo = dtoType.GetProperty("ItemExtendedPropertyList");
            if (extPropListInfo == null) return;

            var epList = extPropListInfo.GetValue(dto) as IList<WriteItemExtendedPropertyDto>;
            if (epList == null) return;

            var extPatchProps = properties
                .Where(x => x.SubstringPropertyType == SubstringPropertyTypeOptions.ExtendedProperty
                            && !x.IsSkuLevelExtendedProperty)
            .ToList();

            foreach (var prop in extPatchProps)
            {
                var value = GetValue(prop);

                var propertyNameOrigAssumption = prop.Name == "Tag Number" ? "TagNumber" : prop.Name;
                importConfig.TryGetValue(propertyNameOrigAssumption, out var propConfig);
                if (propConfig == null)
                {
                    propConfig = new FileImportConfig { PropertyName = propertyNameOrigAssumption };
                }
                if (propConfig.Overridable && mappingValues.TryGetValue(propConfig.PropertyName, out var mappingPropertyValue))
                {
                    value = mappingPropertyValue;
                }

                // With an existing item the value goes through the item-aware setter; otherwise a
                // new entry keyed by extended property id is appended, so repeated calls can add
                // duplicates.
                if (itemDetail != null)
                {
                    ItemExt.SetExtPropValue(epList, itemDetail, propertyNameOrigAssumption, value);
                }
                else
                {
                    epList.Add(new WriteItemExtendedPropertyDto
                    {
                        ExtendedPropertyId = prop.EpId,
                        Value = value
                    });
                }
            }
        }

        private static string GetValue(SubstringPropertyModel prop)
        {
            switch (prop.DataType)
            {
                case TemplateDataTypes.Date:
                case TemplateDataTypes.DateTime:
                case TemplateDataTypes.DateTimeOptional:
                case TemplateDataTypes.MandatoryUserInput_DateTime:
                case TemplateDataTypes.OptionalUserInput_Date:
                case TemplateDataTypes.OptionalUserInput_DateTime:
                    {
                        try
                        {
                            // Only the first two space-separated pieces are used, so any trailing
                            // part such as an AM/PM marker is dropped.
                            var rescopedValue = prop.Value.Split(' ');
                            var newValue = "";

                            //Seems templates adopt the NZ/AU approach to dates, therefore, hard coded as discussed with team
                            var datebits = rescopedValue[0].Split('/'); //date

                            // Reorders a "dd/MM/yyyy HH:mm" style value into "yyyy/MM/ddTHH:mmZ",
                            // e.g. "25/12/2023 14:30" becomes "2023/12/25T14:30Z". A value with no
                            // space or fewer than three date parts throws and falls back to the
                            // raw value.
                            newValue = datebits[2] + "/" + datebits[1] + "/" + datebits[0] + "T" + rescopedValue[1] + "Z"; //time
                            return newValue;
                        }
                        catch
                        {
                            return prop.Value;
                        }
                    }

                default:
                    return prop.Value;
            }
        }

        /// <summary>
        /// For a set of tag numbers, create a rich dictionary of matching key value pairs using the default mappings for each
        /// </summary>
        /// <param name="tagNumbers"></param>
        /// <param name="printProperties"></param>
        /// <param name="propertyMappings"></param>
        /// <param name="logger"></param>
        public static Dictionary<string, Dictionary<string, string>> GetTagMappingValues(this IList<TagNumberBatch> tagNumbers, IList<SubstringPropertyModel> printProperties, IList<LabelTemplatePropertyMapping> propertyMappings, ILogService logger = null)
        {
            var tagMappingValues = new Dictionary<string, Dictionary<string, string>>();
            foreach (var tagNumber in tagNumbers)
            {
                // printProperties is shared and changed for every tag, so the mapping values must
                // be taken before the next tag overwrites Tag Count and Tag Number.
                printProperties.SetSubstringValue(tagNumber.BatchNumber.ToString(), "Tag Count", SubstringPropertyTypeOptions.Core);
                printProperties.SetSubstringValue(tagNumber.TagNumber, "Tag Number", SubstringPropertyTypeOptions.Core);

                var mappingValues = printProperties.GetMappingValues(propertyMappings, logger);
                // Tag Count is always written into the result, even when no mapping names it,
                // because the upload conversion later reads it from here.
                mappingValues["Tag Count"] = tagNumber.BatchNumber.ToString();

                // A repeated tag number replaces the earlier entry.
                tagMappingValues[tagNumber.TagNumber] = mappingValues;
            }
            return tagMappingValues;
        }

        /// <summary>
        /// Returns a dictionary of mapping values to be used for a template
        /// </summary>
        /// <param name="printProperties"></param>
        /// <param name="propertyMappings"></param>
        public static Dictionary<string, string> GetMappingValues(this IList<SubstringPropertyModel> printProperties, IList<LabelTemplatePropertyMapping> propertyMappings, ILogService logger = null)
        {
            logger?.LogMessage("Start getting mapping values", ErrorLevel.Info);
            var mappingValues = new Dictionary<string, string>();
            if (propertyMappings == null || !propertyMappings.Any())
            {
                logger?.LogMessage("No property mappings found", ErrorLevel.Info);
                return mappingValues;
            }
            foreach (var mapping in propertyMappings)
            {
                // Create a placeholder entry that results in an empty mapping if template field is missing.
                // This is important to avoid a missing mapping exception when passing to the third-party endpoint.
                mappingValues[mapping.MappedFieldName] = null;
                // "(CustomFormat)" marks a mapping whose value is composed from a JSON format
                // definition rather than read from a single property.
                if (mapping.LabelPropertyName == "(CustomFormat)")
                {
                    mappingValues[mapping.MappedFieldName] = printProperties.GetFormatValue(mapping.CustomFormat,logger);
                }
                else
                {
                    var subProp = printProperties?.FirstOrDefault(p => p.SubStringName == mapping.LabelPropertyName.AsSubstringName());
                    mappingValues[mapping.MappedFieldName] = subProp?.Value;
                }
            }
            return mappingValues;
        }

        /// <summary>
        /// Returns a dictionary of mapping values to be used for a template using an item object
        /// </summary>
        /// <param name="item"></param>
        /// <param name="propertyMappings"></param>
        /// <param name="logger"></param>
        public static Dictionary<string, string> GetMappingValues(this ItemDetailDto item, IList<LabelTemplatePropertyMapping> propertyMappings, ILogService logger = null)
        {
            logger?.LogMessage("Start getting mapping values", ErrorLevel.Info);
            var mappingValues = new Dictionary<string, string>();
            if (propertyMappings == null || !propertyMappings.Any())
            {
                logger?.LogMessage("No property mappings found", ErrorLevel.Info);
                return mappingValues;
            }
            foreach (var mapping in propertyMappings)
            {
                // Create a placeholder entry that results in an empty mapping if template field is missing.
                // This is important to avoid a missing mapping exception when passing to the third-party endpoint.
                mappingValues[mapping.LabelPropertyName] = null;
                // The roles are reversed from the print-properties overload: MappedFieldName is
                // read from the item and the result is keyed by LabelPropertyName.
                var propertyValue = item.GetPropertyValue(mapping.MappedFieldName);
                mappingValues[mapping.LabelPropertyName] = propertyValue;

            }
            return mappingValues;
        }

        public static void ApplyMappingValuesToProperties(this IList<SubstringPropertyModel> printProperties, Dictionary<string, string> mappingValues)
        {
            if (mappingValues == null || !mappingValues.Any()) { return; }
            foreach (var item in mappingValues)
            {
                // Null entries, such as the placeholders, are skipped so they never blank out
                // existing print values.
                if (item.Value == null) { continue; }
                var propType = _corePropertyNames.Contains(item.Key)
                    ? SubstringPropertyTypeOptions.Core
                    : SubstringPropertyTypeOptions.ExtendedProperty;
                printProperties.SetSubstringValue(item.Value, item.Key, propType);
            }
        }

        public static string GetFormatValue(this IList<SubstringPropertyModel> printProperties, string formatDefinition,ILogService logger = null)
        {
            string composedValue = null;
            try
            {
                // Any failure while parsing or composing, including a malformed definition or too
                // few values for the placeholders, is logged and gives null.
                var definition = JsonConvert.DeserializeObject<LabelTemplatePropertyMappingCustomFormat>(formatDefinition);
                List<string> values = new List<string>();
                foreach (var formatValue in definition.FormatValues)
                {
                    string value = printProperties?.FirstOrDefault(p => p.SubStringName == formatValue.Selector.AsSubstringName())?.Value;
                    // With no conversion the selected value is used as is; an unmatched selector
                    // gives an empty string.
                    if (string.IsNullOrEmpty(formatValue.ConversionString))
                    {
                        values.Add(value ?? "");
                        continue;
                    }else if(formatValue.Selector == null)
                    {
                        values.Add(formatValue.ConversionString ?? "");
                        continue;
                    }
                    var tempPropDict = new Dictionary<string, string>
                    {
                        { formatValue.Selector, value }
                    };
                    // The conversion expression is evaluated against a one-entry dictionary keyed
                    // by the selector name; a result that is not a string is added as null.
                    var valueFromCode = tempPropDict.EvaluatePropertyValue(formatValue.ConversionString);

                    values.Add(valueFromCode as string);
                }
                composedValue = string.Format(definition.FormatString, values.ToArray());
            }
            catch (Exception)
            {
                logger?.LogMessage("Error parsing custom format mapping", ErrorLevel.Info);
            }
            return composedValue;
        }

        /// <summary>
        /// Converts a dictionary of tag mapping values into a list of FileUploadEntityDto.
        /// </summary>
        /// <param name="tagMappingValues">The dictionary of tag mapping values.</param>
        /// <param name="skuNumber">The SKU number.</param>
        /// <param name="placeName">The place name.</param>
        /// <returns>The list of FileUploadEntityDto.</returns>
        public static List<Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityDto> ToFileUploadEntityDto(
            this IList<SubstringPropertyModel> printProperties,
            Dictionary<string, FileImportConfig> importconfig,
            Dictionary<string, Dictionary<string, string>> tagMappingValues,
            string skuNumber,
            string placeName)
        {
            var fileUploadEntities = new List<Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityDto>();

            foreach (var tag in tagMappingValues)
            {
                var fileUploadEntity = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityDto
                {
                    EntityProperties = new List<Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto>
                    {
                        // Add 'Template' property
                        new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto
                        {
                            PropertyName = "Template",
                            TemplateField = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityTemplateFieldDto
                            {
                                MappedFieldName = "SkuNumber",
                                MappedFieldValue = skuNumber
                            }
                        },
                        // Add 'Place' property
                        new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto
                        {
                            PropertyName = "Place",
                            TemplateField = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityTemplateFieldDto
                            {
                                MappedFieldName = "Name",
                                MappedFieldValue = placeName
                            }
                        }
                    }
                };

                // The batch count comes from the "Tag Count" entry that GetTagMappingValues writes
                // for every tag; if it is absent, null is written into the shared properties.
                tag.Value.TryGetValue("Tag Count", out var batchCount);
                printProperties.SetSubstringValue(batchCount, "Tag Count", SubstringPropertyTypeOptions.Core);
                printProperties.SetSubstringValue(tag.Key, "Tag Number", SubstringPropertyTypeOptions.Core);

                foreach (var prop in printProperties)
                {
                    var fileupSrcProp = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto();
                    // Works on a copy so the override and name handling below never change the
                    // shared print properties.
                    var subProp = prop.DeepCopy(); // get a copy

                    //Old file based import expects tagnumber not Tag Number which was a text bug.
                    //This check allows us to correct that but maintain legacy file templates which use Tag Number as the mapped field value
                    var propertyNameOrigAssumption = subProp.Name == "Tag Number" ? "TagNumber" : subProp.Name;

                    importconfig.TryGetValue(propertyNameOrigAssumption, out var propConfig);
                    //Default behaviour. Property may not exist in the config
                    if (propConfig == null)
                    {
                        propConfig = new FileImportConfig
                        {
                            PropertyName = propertyNameOrigAssumption
                        };
                    }
                    string mappingValue = null;
                    //check to see if property has been configured to be overridable
                    if (propConfig.Overridable && tag.Value.TryGetValue(propertyNameOrigAssumption, out var mappingPropertyValue))
                    { //apply the Mapping Value, if it exists isn't blank and the property in overridable
                        mappingValue = mappingPropertyValue;
                    }

                    // A config with a MappedFieldName makes the value a template field reference
                    // resolved by that field instead of a plain property value.
                    if (!string.IsNullOrEmpty(propConfig.MappedFieldName))
                    {
                        fileupSrcProp = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto
                        {
                            PropertyName = propConfig.PropertyName,
                            TemplateField = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityTemplateFieldDto
                            {
                                MappedFieldName = propConfig.MappedFieldName,
                                MappedFieldValue = mappingValue ?? subProp.Value
                            }
                        };
                        // For given names, a non-empty surname from the same print properties is
                        // appended, e.g. "Ana" and "Lee" become "Ana Lee".
                        if (subProp.Name == "PersonGivenName")
                        {
                            //Additional check for Given Name/ Surname mapping to be "Given Surname" rather than just "Given" "Surname"
                            string surname = printProperties.FirstOrDefault(x => x.Name == "PersonSurname")?.Value ?? "";
                            //Only add to the GivenName-based mapped field if Surname has a value
                            if (!string.IsNullOrEmpty(surname))
                            {
                                fileupSrcProp.TemplateField.MappedFieldValue += " " + surname;
                            }

                        }
                    }
                    else //normal property mapping
                    {
                        fileupSrcProp = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto
                        {
                            PropertyName = propConfig.PropertyName,
                            PropertyValue = mappingValue ?? subProp.Value
                        };
                    }

                    fileUploadEntity.EntityProperties.Add(fileupSrcProp);
                    // Item-level extended properties get an extra "<name>|IsSkuLevel" entry set to
                    // "false"; when it is absent the import treats the value as SKU-level.
                    if (subProp.SubstringPropertyType == SubstringPropertyTypeOptions.ExtendedProperty && !subProp.IsSkuLevelExtendedProperty)
                    {
                        // Assume SKU-level is true unless not
                        fileUploadEntity.EntityProperties.Add(new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto { PropertyName = prop.Name + "|IsSkuLevel", PropertyValue = "false" });
                    }
                }

                fileUploadEntities.Add(fileUploadEntity);
            }

            return fileUploadEntities;
        }

        /// <summary>
        /// Converts a list of tag numbers and their respective mapping values into a list of FileUploadEntityDto objects.
        /// Similar to the ToFileUploadEntityDto extension method but takes a list of TagNumberBatch instead of a dictionary.
        /// </summary>
        /// <param name="printProperties">The list of print properties.</param>
        /// <param name="importconfig">The configuration for the import.</param>
        /// <param name="tagNumbers">The list of tag numbers.</param>
        /// <param name="skuNumber">The SKU number.</param>
        /// <param name="placeName">The place name.</param>
        /// <returns>A list of FileUploadEntityDto objects.</returns>
        public static List<Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityDto> ToFileUploadEntityDto(
            this IList<SubstringPropertyModel> printProperties,
            Dictionary<string, FileImportConfig> importconfig,
            IList<TagNumberBatch> tagNumbers,
            string skuNumber,
            string placeName,
            IList<LabelTemplatePropertyMapping> propertyMappings = null)
        {
            var fileUploadEntities = new List<Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityDto>();

            // Unlike the dictionary overload, the tag number is always added as its own property,
            // and config lookup uses the raw substring name with no "Tag Number" renaming.
            foreach (var tagNumber in tagNumbers)
            {
                var fileUploadEntity = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityDto
                {
                    EntityProperties = new List<Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto>
                        {
                            // Add 'Template' property
                            new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto
                            {
                                PropertyName = "Template",
                                TemplateField = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityTemplateFieldDto
                                {
                                    MappedFieldName = "SkuNumber",
                                    MappedFieldValue = skuNumber
                                }
                            },
                            // Add 'Place' property
                            new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto
                            {
                                PropertyName = "Place",
                                TemplateField = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityTemplateFieldDto
                                {
                                    MappedFieldName = "Name",
                                    MappedFieldValue = placeName
                                }
                            },
                            // Add 'TagNumber' property
                            new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto
                            {
                                PropertyName = "TagNumber",
                                PropertyValue = tagNumber.TagNumber
                            }
                        }
                };

                // These calls change the caller's print properties, so after the loop they hold
                // the last tag's values.
                printProperties.SetSubstringValue(tagNumber.BatchNumber.ToString(), "Tag Count", SubstringPropertyTypeOptions.Core);
                printProperties.SetSubstringValue(tagNumber.TagNumber, "Tag Number", SubstringPropertyTypeOptions.Core);

                foreach (var prop in printProperties)
                {
                    FileImportConfig config;
                    var fileupSrcProp = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityPropertyDto();
                    var subProp = prop.DeepCopy(); // get a copy
                    importconfig.TryGetValue(subProp.Name, out config);
                    if (config == null)
                    {
                        config = new FileImportConfig
                        {
                            PropertyName = subProp.Name
                        };
                    }
                    if (config.Overridable)
                    {
                        // An overridable property takes its value from the print property that a
                        // template mapping links to the same field name; the name, type and
                        // SKU-level flag of the copy follow that linked property.
                        var mappingProp = propertyMappings?.FirstOrDefault(p => p.MappedFieldName == config.PropertyName);
                        if (mappingProp != null)
                        {
                            var testProp = printProperties?.FirstOrDefault(p => p.SubStringName == mappingProp.LabelPropertyName.AsSubstringName());
                            if (testProp != null) 
                            {
                                subProp = testProp.DeepCopy();
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(config.MappedFieldName))
                    {
                        fileupSrcProp = new FileUploadEntityPropertyDto
                        {
                            PropertyName = config.PropertyName,
                            TemplateField = new Torrimex.Client.Model.Dto.InboundIntegrations.FileUploadEntityTemplateFieldDto
                            {
                                MappedFieldName = config.MappedFieldName,
                                MappedFieldValue = subProp.Value
                            }
                        };
                        if (subProp.Name == "PersonGivenName")
                        {
                            //Additional check for Given Name/ Surname mapping to be "Given Surname" rather than just "Given" "Surname"
                            string surname = printProperties.FirstOrDefault(x => x.Name == "PersonSurname")?.Value ?? "";
                            //Only add to the GivenName-based mapped field if Surname has a value
                            if (!string.IsNullOrEmpty(surname))
                            {
                                fileupSrcProp.TemplateField.MappedFieldValue += " " + surname;
                            }

                        }
                    }
                    else //normal property mapping
                    {
                        fileupSrcProp = new FileUploadEntityPropertyDto
                        {
                            PropertyName = config.PropertyName,
                            PropertyValue = subProp.Value
                        };
                    }
                    fileUploadEntity.EntityProperties.Add(fileupSrcProp);
                    if (subProp.SubstringPropertyType == SubstringPropertyTypeOptions.ExtendedProperty && !subProp.IsSkuLevelExtendedProperty)
                    {
                        // Assume SKU-level is true unless not
                        fileUploadEntity.EntityProperties.Add(new FileUploadEntityPropertyDto { PropertyName = prop.Name + "|IsSkuLevel", PropertyValue = "false" });
                    }
                }

                fileUploadEntities.Add(fileUploadEntity);
            }

            return fileUploadEntities;
        }
    }
}
