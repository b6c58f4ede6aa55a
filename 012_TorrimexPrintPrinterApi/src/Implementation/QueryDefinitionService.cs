/*
 * Turns a list of QueryDefinition rows into either a QueryBuilder or an AdvancedSearchQueryBuilder
 * for type T, and offers a few checks that callers run on the list first.
 * GetItemQueryDefinitionValues can fill blank row values from a mapping dictionary or the print
 * model before a build, and it edits the rows in place. Both builders return null for lists with
 * no usable filter row. Otherwise they walk the rows in order, treat AndOpenGroup, OrOpenGroup and
 * CloseGroup rows as grouping, and type each remaining value through ResolveConstantValue and then
 * GetValue. BuildQuery drops rows whose field name contains an extended-property prefix, while
 * BuildAdvancedQuery adds them by name.
 */
using Torrimex.Print.PrinterApi.Constants;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class QueryDefinitionService:IQueryDefinitionService
    {
        /// <summary>
        /// Read only by GetValue, to record values that failed to convert.
        /// </summary>
        private readonly ILogService _logService;

        public QueryDefinitionService(ILogService logService)
        {
            _logService = logService;
        }

        /// <summary>
        /// True only for a list of exactly one row whose ComparisonOperator is NA; a null list, an
        /// empty list or a longer list gives false whatever the rows hold.
        /// </summary>
        public bool HasOnlyOneBaseFieldToMatch(List<QueryDefinition> queryDefinitions)
        {
            if(queryDefinitions == null || queryDefinitions.Count != 1)
            {
                return false;
            }

            var queryDefinition = queryDefinitions[0];

            //Check if it is matching without values. Only the sku type is passed. 
            return queryDefinition.ComparisonOperator == ComparisonOperator.NA;
        }

        /// <summary>
        /// Applies the same test as HasOnlyOneBaseFieldToMatch, but returns the single row when it
        /// passes and null in every other case.
        /// </summary>
        public QueryDefinition GetOneBaseFieldToMatch(List<QueryDefinition> queryDefinitions)
        {
            if (queryDefinitions == null || queryDefinitions.Count != 1)
            {
                return null;
            }

            var queryDefinition = queryDefinitions[0];

            //Check if it is matching without values. Only the sku type is passed. 
            if(queryDefinition.ComparisonOperator != ComparisonOperator.NA)
            {
                return null;
            }

            return queryDefinition;
        }

        public bool HasExtendedProperties(List<QueryDefinition> queryDefinitions, params string[] extPropPrefixes)
        {
            if (queryDefinitions == null)
            {
                return false;
            }

            // A row matches when its non-empty FieldName contains any prefix anywhere, not only at
            // the start, so prefix "Ext" matches both "Ext.Color" and "MyExtField". A null prefix
            // array makes the inner Any yield null, and the == true comparison turns that into
            // false.
            return queryDefinitions.Any(x => extPropPrefixes?.Any(y =>(!String.IsNullOrEmpty(x.FieldName)) && x.FieldName.Contains(y)) == true);
        }

        /// <summary>
        /// Passes only if every required row has a value. A null list gives false, and a list with
        /// no required rows passes.
        /// </summary>
        public bool IsRequiredFieldsValid(List<QueryDefinition> queryDefinitions)
        {
            if (queryDefinitions == null)
            {
                return false;
            }

            // A row passes when it is not required or its Value is non-empty, so a whitespace-only
            // Value counts as present.
            return queryDefinitions.All(x => !x.ValueRequired || !String.IsNullOrEmpty(x.Value));
        }

        /// <summary>
        /// Fills blank values in place and returns the same list instance, so the change shows
        /// through both the argument and the result. Expects queryDefinitions, mappingValues and
        /// printModel.PrintProperties to be non-null.
        /// </summary>
        public List<QueryDefinition> GetItemQueryDefinitionValues(List<QueryDefinition> queryDefinitions, 
            PrintModel printModel, 
            Dictionary<string, string> mappingValues, 
            params string[] excludedExtPropPrefixes)
        {
            //Skip operator, normally not assigned, but added
            var excludedLogicOps = new QueryLogicalOperator[] { QueryLogicalOperator.AndOpenGroup, QueryLogicalOperator.OrOpenGroup, QueryLogicalOperator.CloseGroup };

            // Group rows carry no value and are left out. The Where is lazy, so each row is tested
            // as the loop reaches it, and setting Value on the current row does not disturb the
            // enumeration.
            var emptyFields = queryDefinitions.Where(x => !excludedLogicOps.Contains(x.LogicalOperator) && String.IsNullOrEmpty(x.Value));

            foreach (var emptyField in emptyFields)
            {
                //Remove any extended property prefixes from the name.
                var trueFieldName = RemoveExtPropPrefix(emptyField.FieldName, excludedExtPropPrefixes);

                //for now push the values to the entity definition collection, value probably shouldn't be here.
                if (mappingValues.TryGetValue(trueFieldName, out string fieldValue))
                {
                    // The dictionary wins, and the row's DataType stays as it was; the print model
                    // is consulted only when the key is absent.
                    emptyField.Value = fieldValue;
                }
                else
                {
                    //Indirect mapping/workaround specific to the 'Sku Barcode' case. 
                    if (trueFieldName == "Sku Barcode".AsSubstringName())
                    {
                        trueFieldName = "BarcodeNumber".AsSubstringName();
                    }

                    // Both sides of the comparison go through AsSubstringName, including
                    // trueFieldName after the Sku Barcode swap.
                    var propMapping = printModel.PrintProperties.FirstOrDefault(x => x.SubStringName == trueFieldName.AsSubstringName());
                    // When no property matches, the row keeps its empty Value, so both builders
                    // later skip it unless IncludeIfEmpty is set.
                    if (propMapping != null)
                    {
                        emptyField.Value = propMapping.Value;
                        // Unlike the dictionary branch, this also rewrites the row's DataType from
                        // the property's type, passing the current DataType as the second argument
                        // of the conversion.
                        emptyField.DataType = propMapping.DataType.ToQueryDefinitionDataType(emptyField.DataType);
                    }
                }
            }

            return queryDefinitions;
        }

        /// <summary>
        /// Builds the standard query by applying rows in list order. It returns null rather than a
        /// builder when the list is null or has no usable filter row, so callers must handle null.
        /// </summary>
        public QueryBuilder<T> BuildQuery<T>(List<QueryDefinition> queryDefinitions, params string[] excludedExtPropPrefixes) where T : class, new()
        {
            QueryBuilder<T> queryBuilder = QueryBuilder<T>.NewQuery();

            if (queryDefinitions == null || !IsValidQueryDefinitions(queryDefinitions))
            {
                return null;
            }

            bool isOpen = false;
            int loopIndex = -1;
            foreach (var definition in queryDefinitions)
            {
                loopIndex++;

                if(definition == null)
                {
                    continue;
                }

                if (definition.LogicalOperator == QueryLogicalOperator.AndOpenGroup
                    || definition.LogicalOperator == QueryLogicalOperator.OrOpenGroup
                    || definition.LogicalOperator == QueryLogicalOperator.CloseGroup)
                {
                    // The null property and value leave TEnumType with nothing to infer from, so
                    // this call resolves to the object overload, which maps the row straight to
                    // AndOpenGroup, OrOpenGroup or CloseGroup.
                    queryBuilder = ApplyLogicalOperator(queryBuilder, definition, null, null, isOpen);
                    //handle weird cases where many opens happen without being closed. 
                    //purpose? do not open if open is already available. 
                    isOpen = definition.LogicalOperator != QueryLogicalOperator.CloseGroup;
                    continue;
                }

                //Extended properties should be excluded from the base property match as
                //they need to be built using the advanced query, not the standard query builder.
                if(excludedExtPropPrefixes == null ||
                    !excludedExtPropPrefixes.Any(prefix => !String.IsNullOrEmpty(definition.FieldName) && definition.FieldName.Contains(prefix)))
                {
                    //Stateful fields are not included by default. Fall back to trying to match all if partial state matching doesn't exist
                    if(!definition.IncludeIfEmpty && String.IsNullOrEmpty(definition.Value))//Also triggered for sku type in send label.
                    {
                        // A row with a blank Value is built only when IncludeIfEmpty is set, in
                        // which case GetValue receives the blank string.
                        continue;
                    }

                    // Constants are resolved before typing, so a Value that is a key in
                    // QueryDefinitionConstants.Values is replaced by its mapped string, and that
                    // string is then converted according to DataType.
                    object value = GetValue(ResolveConstantValue(definition.Value), definition.DataType);

                    // State and SkuId get strongly typed expressions, so the builder compares
                    // ItemStateType? and Guid values; every other field uses an object-typed
                    // property expression.
                    switch (definition.FieldName)
                    {
                        case "State":
                            Expression<Func<T, ItemStateType?>> itemStateExp = BuildPropertyExpression<T, ItemStateType?>(definition.FieldName);
                            // The unboxing cast needs value to be an ItemStateType or null, which
                            // is what an ItemStateType DataType produces; a string returned by
                            // GetValue makes this cast throw InvalidCastException.
                            queryBuilder = ApplyLogicalOperator(queryBuilder, definition, itemStateExp, (ItemStateType?)value);
                            break;
                        case "SkuId":
                            Expression<Func<T, Guid>> skuIdExp = BuildPropertyExpression<T, Guid>(definition.FieldName);
                            // The row's DataType must yield a Guid here. With NullableGuid and a
                            // blank Value, GetValue returns null, and unboxing null to Guid throws
                            // NullReferenceException.
                            queryBuilder = ApplyLogicalOperator(queryBuilder, definition, skuIdExp, (Guid)value);
                            break;
                        default:
                            {
                                var fieldName = definition.FieldName;
                                // A field equal to "Sku Barcode" after AsSubstringName is queried
                                // as the SkuBarcodeNumber property on T; any other name is used as
                                // written.
                                if (fieldName == "Sku Barcode".AsSubstringName())
                                {
                                    fieldName = "SkuBarcodeNumber";
                                }
                                Expression<Func<T, object>> propertyExpression = ExpressionBuilder.BuildPropertyExpression<T>(fieldName);
                                queryBuilder = ApplyLogicalOperator(queryBuilder, definition, propertyExpression, value);
                                break;
                            }
                    }
                }
            }

            return queryBuilder;
        }

        /// <summary>
        /// Builds the advanced query and returns null under the same conditions as BuildQuery.
        /// Unlike BuildQuery, rows carrying an extended-property prefix are kept and added by their
        /// stripped name instead of through a property expression.
        /// </summary>
        public AdvancedSearchQueryBuilder<T> BuildAdvancedQuery<T>(List<QueryDefinition> queryDefinitions, params string[] extPropPrefixes) where T : class, new()
        {
            if (queryDefinitions == null || !IsValidQueryDefinitions(queryDefinitions))
            {
                return null;
            }

            QueryLogicalOperator startQueryOperator = queryDefinitions.Count > 0 ? (QueryLogicalOperator)queryDefinitions[0].LogicalOperator : QueryLogicalOperator.And;
            // The root is chosen from the first row only. For example, rows [OrOpenGroup, Or A, Or
            // B, CloseGroup] start from NewOrQuery, while a first row of And or Not starts from
            // NewAndQuery.
            AdvancedSearchQueryBuilder<T> advancedQueryBuilder = startQueryOperator == QueryLogicalOperator.Or || startQueryOperator == QueryLogicalOperator.OrOpenGroup ?
                                                                        AdvancedSearchQueryBuilder<T>.NewOrQuery() :
                                                                        AdvancedSearchQueryBuilder<T>.NewAndQuery();

            //track open/close statements so we do not open when trying to close or vice versa
            bool isOpen = true;
            int loopIndex = -1;
            foreach (var definition in queryDefinitions)
            {
                loopIndex++;

                if (definition == null)
                {
                    continue;
                }

                if (definition.LogicalOperator == QueryLogicalOperator.AndOpenGroup
                    || definition.LogicalOperator == QueryLogicalOperator.OrOpenGroup
                    || definition.LogicalOperator == QueryLogicalOperator.CloseGroup)
                {
                    isOpen = definition.LogicalOperator != QueryLogicalOperator.CloseGroup;
                    // The null arguments select the object overload, which maps the row to
                    // OpenAndGroup, OpenOrGroup or CloseGroup.
                    advancedQueryBuilder = ApplyLogicalOperator(advancedQueryBuilder, definition, null, null, isOpen);
                    continue;
                }

                //Stateful fields are not included by default. Allow true/false state check first.
                if (!definition.IncludeIfEmpty && String.IsNullOrEmpty(definition.Value)) //Also triggered for sku type in send label.
                {
                    continue;
                }

                // The prefix test matches anywhere in FieldName, as in HasExtendedProperties; a
                // null prefix array makes every row a base property.
                var isExtendedProp = extPropPrefixes?.Any(prefix => !String.IsNullOrEmpty(definition.FieldName) && definition.FieldName.Contains(prefix)) == true;

                // Values are typed exactly as in BuildQuery, so the same cast rules for State and
                // SkuId apply below.
                object value = GetValue(ResolveConstantValue(definition.Value), definition.DataType);

                switch (definition.FieldName)
                {
                    case "State":
                        // Extended rows get no expression because they are added by name, but the
                        // typed cast still runs, so an extended State row also needs a DataType
                        // that yields ItemStateType or null.
                        Expression<Func<T, ItemStateType?>> stateExp = isExtendedProp == false ? BuildPropertyExpression<T, ItemStateType?>(definition.FieldName) : null;
                        advancedQueryBuilder = ApplyLogicalOperator<T, ItemStateType?>(advancedQueryBuilder, definition, stateExp, (ItemStateType?)value, true, isExtendedProp == true, extPropPrefixes);
                        break;
                    case "SkuId":
                        Expression<Func<T, Guid>> skuIdExp = isExtendedProp == false ? BuildPropertyExpression<T, Guid>(definition.FieldName) : null;
                        advancedQueryBuilder = ApplyLogicalOperator<T, Guid>(advancedQueryBuilder, definition, skuIdExp, (Guid)value, true, isExtendedProp == true, extPropPrefixes);
                        break;
                    default:
                        {
                            var fieldName = definition.FieldName;
                            if (fieldName == "Sku Barcode".AsSubstringName())
                            {
                                fieldName = "SkuBarcodeNumber";
                            }
                            Expression<Func<T, object>> propertyExpression = isExtendedProp == false ? ExpressionBuilder.BuildPropertyExpression<T>(fieldName) : null;
                            advancedQueryBuilder = ApplyLogicalOperator(advancedQueryBuilder, definition, propertyExpression, value, true, isExtendedProp == true, extPropPrefixes);
                            break;
                        }
                }
            }

            return advancedQueryBuilder;
        }

        /// <summary>
        /// True when at least one non-group row would be built, meaning it has IncludeIfEmpty set
        /// or a non-empty Value. For example [AndOpenGroup, And with blank Value, CloseGroup] gives
        /// false, so both builders return null.
        /// </summary>
        private bool IsValidQueryDefinitions(List<QueryDefinition> queryDefinitions)
        {
            //used to check if a list will return a usable filter. otherwise its better to return all
            QueryLogicalOperator[] excludedLogicOps = new[] { QueryLogicalOperator.AndOpenGroup, QueryLogicalOperator.OrOpenGroup, QueryLogicalOperator.CloseGroup };
            return queryDefinitions.Any(x => !excludedLogicOps.Contains(x.LogicalOperator) && (x.IncludeIfEmpty || !String.IsNullOrEmpty(x.Value)));
        }

        private static string RemoveExtPropPrefix(string name, params string[] extPropPrefixes)
        {
            var trueFieldName = name;
            // Each prefix followed by a dot is removed wherever it occurs, one prefix after
            // another. With ["Ext"], "Ext.Color" becomes "Color" while "ExtColor" is unchanged; a
            // null array throws when enumerated.
            foreach (var prefix in extPropPrefixes)
            {
                trueFieldName = trueFieldName.Replace($"{prefix}.", "");
            }

            return trueFieldName;
        }

        /// <summary>
        /// Builds x =&gt; x.field. Expression.Property throws ArgumentException when T has no such
        /// property, and Expression.Lambda throws when the property's type is not TEnumType.
        /// </summary>
        private Expression<Func<T, TEnumType>> BuildPropertyExpression<T, TEnumType>(string field)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            var propExpression = Expression.Property(parameter, field);
            return Expression.Lambda<Func<T, TEnumType>>(propExpression, parameter);
        }

        private static string ResolveConstantValue(string value)
        {
            // A value found as a key in QueryDefinitionConstants.Values is swapped for the mapped
            // string; any other value, including null, is returned unchanged.
            return value != null && QueryDefinitionConstants.Values.TryGetValue(value, out string resolved) ? resolved : value;
        }

        /// <summary>
        /// Converts the raw string value to the correct typed object for query building.
        /// Falls back to string if conversion fails.
        /// </summary>
        private object GetValue(string value, QueryDefinitionDataType dataType)
        {
            try
            {
                switch (dataType)
                {
                    case QueryDefinitionDataType.Guid:
                        return value.ToGuid(Guid.Empty);
                    case QueryDefinitionDataType.NullableGuid:
                        // A blank value gives a null Guid? here, while the Guid case hands blanks
                        // to ToGuid with Guid.Empty as the second argument.
                        return !String.IsNullOrEmpty(value) ? value.ToGuid(Guid.Empty) : (Guid?)null;
                    case QueryDefinitionDataType.Int:
                        return value.ToInt();
                    case QueryDefinitionDataType.Decimal:
                        return value.ToDecimal();
                    case QueryDefinitionDataType.Double:
                        return value.ToDouble();
                    case QueryDefinitionDataType.Boolean:
                        return value.ToBool(false);
                    case QueryDefinitionDataType.DateTime:
                        return value.ToDateTime(DateTime.UtcNow);
                    case QueryDefinitionDataType.DateTimeOffset:
                        // The offset comes from the DateTime's Kind: zero for Utc, and the local
                        // offset for Local or Unspecified.
                        return new DateTimeOffset(value.ToDateTime(DateTime.UtcNow));
                    case QueryDefinitionDataType.SkuType:
                        // Enum.TryParse accepts member names and numeric strings; any other value,
                        // including null, gives default(SkuType) instead of throwing. The next two
                        // cases work the same way.
                        return Enum.TryParse<SkuType>(value, out var skuType) ? skuType : default(SkuType);
                    case QueryDefinitionDataType.TagType:
                        return Enum.TryParse<TagType>(value, out var tagType) ? tagType : default(TagType);
                    case QueryDefinitionDataType.ItemStateType:
                        return Enum.TryParse<ItemStateType>(value, out var itemState) ? itemState : default(ItemStateType);
                    default:
                        return value;  // String and NotSet
                }
            }
            catch (Exception e)
            {
                // Any conversion exception is logged as a warning and the unconverted string is
                // returned, so callers that unbox the result can still receive a string.
                _logService.LogMessage($"QueryDefinitionService.GetValue: could not convert '{value}' to {dataType} — using raw string fallback.", ErrorLevel.Warning, e);
                return value;
            }
        }

        /// <summary>
        /// Maps the row's logical operator to the matching QueryBuilder call and passes the
        /// comparison operator through; any operator outside these six cases leaves the query
        /// unchanged.
        /// </summary>
        private QueryBuilder<T> ApplyLogicalOperator<T>(QueryBuilder<T> query, QueryDefinition definition, Expression<Func<T, object>> queryProperty, object value, bool isOpen = false) where T : class
        {
            switch (definition.LogicalOperator)
            {
                case QueryLogicalOperator.And:
                    {
                        query = query.And(queryProperty, value, definition.ComparisonOperator);
                        break;
                    }
                case QueryLogicalOperator.Or:
                    {
                        query = query.Or(queryProperty, value, definition.ComparisonOperator);
                        break;
                    }
                case QueryLogicalOperator.Not:
                    {
                        query = query.Not(queryProperty, value, definition.ComparisonOperator);
                        break;
                    }
                case QueryLogicalOperator.AndOpenGroup:
                    {
                        query = query.AndOpenGroup();
                        break;
                    }
                case QueryLogicalOperator.OrOpenGroup:
                    {
                        query = query.OrOpenGroup();
                        break;
                    }
                case QueryLogicalOperator.CloseGroup:
                    {
                        query = query.CloseGroup();
                        break;
                    }
            }

            return query;
        }

        /// <summary>
        /// Typed version used for State and SkuId. In its open-group cases, a true isOpen closes
        /// the current group before the new one opens.
        /// </summary>
        private QueryBuilder<T> ApplyLogicalOperator<T, TEnumType>(QueryBuilder<T> query, QueryDefinition definition, Expression<Func<T, TEnumType>> queryProperty, TEnumType value, bool isOpen = false) where T : class
        {
            switch (definition.LogicalOperator)
            {
                case QueryLogicalOperator.And:
                    {
                        query = query.And(queryProperty, value, definition.ComparisonOperator);
                        break;
                    }
                case QueryLogicalOperator.Or:
                    {
                        query = query.Or(queryProperty, value, definition.ComparisonOperator);
                        break;
                    }
                case QueryLogicalOperator.Not:
                    {
                        query = query.Not(queryProperty, value, definition.ComparisonOperator);
                        break;
                    }
                case QueryLogicalOperator.AndOpenGroup:
                    {
                        if (isOpen)
                        {
                            query = query.CloseGroup();
                        }

                        query = query.AndOpenGroup();
                        break;
                    }
                case QueryLogicalOperator.OrOpenGroup:
                    {
                        if (isOpen)
                        {
                            query = query.CloseGroup();
                        }

                        query = query.OrOpenGroup();
                        break;
                    }
                case QueryLogicalOperator.CloseGroup:
                    {
                        query = query.CloseGroup();
                        break;
                    }
            }

            return query;
        }

        /// <summary>
        /// And, Or and Not rows are handled alike: the row's logical operator is not passed to
        /// AddParameter, so grouping comes only from the group calls and from the root chosen in
        /// BuildAdvancedQuery.
        /// </summary>
        private AdvancedSearchQueryBuilder<T> ApplyLogicalOperator<T>(AdvancedSearchQueryBuilder<T> query, QueryDefinition definition, Expression<Func<T, object>> queryProperty, object value, bool isOpen = true, bool isExtendedProp= false, params string[] extPropPrefixes) where T : class
        {
            switch (definition.LogicalOperator)
            {
                case QueryLogicalOperator.And:
                case QueryLogicalOperator.Or:
                case QueryLogicalOperator.Not:
                    {
                        if (isExtendedProp)
                        {
                            // An extended row has no property on T, so it is added under its field
                            // name with the prefix removed, with DataType mapped to an
                            // extended-property type.
                            var name = RemoveExtPropPrefix(definition.FieldName, extPropPrefixes);
                            query = query.AddParameter(name, value, definition.ComparisonOperator.ToComparisonType(),
                                definition.DataType.ToExtendedPropertyType());
                        }
                        else
                        {
                            query = query.AddParameter(queryProperty, value, definition.ComparisonOperator.ToComparisonType());
                        }
                        break;
                    }
                case QueryLogicalOperator.AndOpenGroup:
                    {
                        query = query.OpenAndGroup();
                        break;
                    }
                case QueryLogicalOperator.OrOpenGroup:
                    {
                        query = query.OpenOrGroup();
                        break;
                    }
                case QueryLogicalOperator.CloseGroup:
                    {
                        query = query.CloseGroup();
                        break;
                    }
            }

            return query;
        }

        /// <summary>
        /// Matches the object overload, except that the base-property path unboxes value to
        /// TEnumType for the typed expression.
        /// </summary>
        private AdvancedSearchQueryBuilder<T> ApplyLogicalOperator<T, TEnumType>(AdvancedSearchQueryBuilder<T> query, QueryDefinition definition, Expression<Func<T, TEnumType>> queryProperty, object value, bool isOpen = true, bool isExtendedProp = false, params string[] extPropPrefixes) where T : class
        {
            switch (definition.LogicalOperator)
            {
                case QueryLogicalOperator.And:
                case QueryLogicalOperator.Or:
                case QueryLogicalOperator.Not:
                    {
                        if (isExtendedProp)
                        {
                            var name = RemoveExtPropPrefix(definition.FieldName, extPropPrefixes);
                            query = query.AddParameter(name, value, definition.ComparisonOperator.ToComparisonType(),
                                definition.DataType.ToExtendedPropertyType());
                        }
                        else
                        {
                            // The unboxing cast throws InvalidCastException if value is not a
                            // TEnumType, for example when GetValue fell back to a string.
                            query = query.AddParameter(queryProperty, (TEnumType)value, definition.ComparisonOperator.ToComparisonType());
                        }
                        break;
                    }
                case QueryLogicalOperator.AndOpenGroup:
                    {
                        query = query.OpenAndGroup();
                        break;
                    }
                case QueryLogicalOperator.OrOpenGroup:
                    {
                        query = query.OpenOrGroup();
                        break;
                    }
                case QueryLogicalOperator.CloseGroup:
                    {
                        query = query.CloseGroup();
                        break;
                    }
            }

            return query;
        }
    }
}
