/*
 * Translates between three enum sets used when building queries and print templates: query-builder
 * comparison operators to the client's comparison types, query data types to extended-property
 * types, and template data types to query data types. Each conversion is a plain switch, so values
 * it does not list fall back to a fixed default instead of throwing. Chaining
 * ToQueryDefinitionDataType into ToExtendedPropertyType turns a template type into an
 * extended-property type; for example, TemplateDataTypes.Date becomes
 * QueryDefinitionDataType.DateTime and then ExtendedPropertyType.DateTime.
 */
using System;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.PrinterApi.Enums;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class QueryDefinitionConverters
    {
        public static ComparisonType ToComparisonType(this ComparisonOperator op)
        {
            switch (op)
            {
                // These eight operators each map to the ComparisonType member of the same name.
                case ComparisonOperator.Equals:
                    return ComparisonType.Equals;
                case ComparisonOperator.NotEquals:
                    return ComparisonType.NotEquals;
                case ComparisonOperator.Contains:
                    return ComparisonType.Contains;
                case ComparisonOperator.ContainsAll:
                    return ComparisonType.ContainsAll;
                case ComparisonOperator.ContainsOne:
                    return ComparisonType.ContainsOne;
                case ComparisonOperator.DoesNotContain:
                    return ComparisonType.DoesNotContain;
                case ComparisonOperator.GreaterThan:
                    return ComparisonType.GreaterThan;
                case ComparisonOperator.GreaterThanOrEqual:
                    return ComparisonType.GreaterThanOrEqual;
                case ComparisonOperator.LessThan:
                case ComparisonOperator.LessThanOrEqual:
                case ComparisonOperator.StartsWith:
                case ComparisonOperator.EndsWith:
                case ComparisonOperator.ContainsAny:
                    return ComparisonType.Contains;
                // Any operator not listed above becomes Equals.
                default:
                    return ComparisonType.Equals;
            }
        }

        public static ExtendedPropertyType ToExtendedPropertyType(this QueryDefinitionDataType type)
        {
            switch (type)
            {
                // Names map to the member of the same name except where noted below, and values
                // not listed become String at the default branch.
                case QueryDefinitionDataType.String:
                    return ExtendedPropertyType.String;
                // Both date-time kinds collapse to DateTime, so whether a value had an offset is
                // not carried into the extended-property type.
                case QueryDefinitionDataType.DateTimeOffset:
                case QueryDefinitionDataType.DateTime:
                    return ExtendedPropertyType.DateTime;
                case QueryDefinitionDataType.Double:
                case QueryDefinitionDataType.Int:
                    return ExtendedPropertyType.Int;
                case QueryDefinitionDataType.Decimal:
                    return ExtendedPropertyType.Decimal;
                case QueryDefinitionDataType.Boolean:
                    return ExtendedPropertyType.Boolean;
                // The date and identifier kinds each keep their own extended-property type rather
                // than falling back to plain String or DateTime.
                case QueryDefinitionDataType.ProductionDate:
                    return ExtendedPropertyType.ProductionDate;
                case QueryDefinitionDataType.PackagingDate:
                    return ExtendedPropertyType.PackagingDate;
                case QueryDefinitionDataType.SellByDate:
                    return ExtendedPropertyType.SellByDate;
                case QueryDefinitionDataType.ExpirationDate:
                    return ExtendedPropertyType.ExpirationDate;
                case QueryDefinitionDataType.BatchNumber:
                    return ExtendedPropertyType.BatchNumber;
                case QueryDefinitionDataType.SerialNumber:
                    return ExtendedPropertyType.SerialNumber;
                case QueryDefinitionDataType.LotNumber:
                    return ExtendedPropertyType.LotNumber;
                default:
                    return ExtendedPropertyType.String;
            }
        }

        public static QueryDefinitionDataType ToQueryDefinitionDataType(
            this TemplateDataTypes? type,
            QueryDefinitionDataType defaultType = QueryDefinitionDataType.String)
        {
            // A null template type returns the caller's fallback, which is String unless the
            // caller overrides it.
            if (type == null)
            {
                return defaultType;
            }

            if (type != null)
            {
                switch (type.Value)
                {
                    case TemplateDataTypes.Text:
                        return QueryDefinitionDataType.String;
                    // Date and DateTime both map to DateTime, so a date-only template field is
                    // queried as a full date-time.
                    case TemplateDataTypes.DateTime:
                    case TemplateDataTypes.Date:
                        return QueryDefinitionDataType.DateTime;
                    case TemplateDataTypes.Int:
                        return QueryDefinitionDataType.Int;
                    case TemplateDataTypes.Decimal:
                        return QueryDefinitionDataType.Decimal;
                    case TemplateDataTypes.Boolean:
                        return QueryDefinitionDataType.Boolean;
                    // The identifier and date kinds map to the query types of the same name.
                    case TemplateDataTypes.BatchNumber:
                        return QueryDefinitionDataType.BatchNumber;
                    case TemplateDataTypes.ProductionDate:
                        return QueryDefinitionDataType.ProductionDate;
                    case TemplateDataTypes.PackagingDate:
                        return QueryDefinitionDataType.PackagingDate;
                    case TemplateDataTypes.SellByDate:
                        return QueryDefinitionDataType.SellByDate;
                    case TemplateDataTypes.ExpirationDate:
                        return QueryDefinitionDataType.ExpirationDate;
                    case TemplateDataTypes.SerialNumber:
                        return QueryDefinitionDataType.SerialNumber;
                    case TemplateDataTypes.LotNumber:
                        return QueryDefinitionDataType.LotNumber;
                }
            }

            // Template types the switch does not handle end here and also get defaultType, so the
            // caller's fallback covers both null and unknown values.
            return defaultType;
        }
    }
}
