/*
 * Turns a tree of advanced-search rules into one text filter expression. BuildAdvancedSearchQuery
 * walks the rule groups recursively, resolves each leaf rule to a SearchProperty through the
 * lookup, and joins the pieces with AND or OR inside parentheses. BuildPredicate formats the
 * rule's value as a literal through GetPropertyValue and then picks a shape: extended-property
 * Any(...) clauses, a collection Any(...) clause or a plain comparison, all built by GetQueryPart.
 * GetQueryPart marks each finished comparison with a trailing "~" so that later wrapping steps
 * leave it alone, and BuildPredicate strips every marker before returning.
 */
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Torrimex.Client.Model.Enums;
using Navigator.SharedKernel;
using Navigator.SharedKernel.GlobalHelpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Torrimex.Client.Helpers
{
    /// <summary>
    /// Holds no instance state, only constants, so one instance can build any number of queries and
    /// the output depends only on the arguments.
    /// </summary>
    public class DynamicLinqQueryBuilder : ICustomDetailedQueryBuilder
    {
        /// <summary>
        /// Full type names compared in GetPropertyValue against Type.FullName of the property type,
        /// or of its first generic argument.
        /// </summary>
        private const string NullableGuidTypeName = "System.Nullable`1[[System.Guid, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]";
        private const string GuidTypeName = "System.Guid";
        private const string StringTypeName = "System.String";
        private const string IntegerTypeName = "System.Int32";
        private const string FloatTypeName = "System.Single";
        private const string DoubleTypeName = "System.Double";
        private const string DecimalTypeName = "System.Decimal";
        private const string BoolTypeName = "System.Boolean";
        private const string DateTimeTypeName = "System.DateTime";
        private const string DateTimeOffsetTypeName = "System.DateTimeOffset";
        private const string NullableDateTimeTypeName = "System.Nullable`1[[System.DateTime, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]";

        /// <summary>
        /// Returns null as soon as any leaf rule cannot be resolved to a SearchProperty, so one
        /// unknown property discards the whole query. A group with no rules yields just ")".
        /// Example: leaf rules Price greater than 10 and Qty less than 5 under And give
        /// "(Price&gt;10 AND Qty&lt;5)".
        /// </summary>
        public string BuildAdvancedSearchQuery(CustomDetailedQueryDto queryDto,
            IDictionary<string, SearchProperty> lookup,
            string timeZoneOffset)
        {
            string retQuery = null;
            foreach (var queryProperty in queryDto.Rules)
            {
                string queryPart = null;
                // A rule that has its own rules is a nested group. Its result is built with the
                // group's own LogicalCondition and already carries its own parentheses, so it is
                // appended as one operand.
                if (queryProperty.Rules != null && queryProperty.Rules.Count > 0)
                {
                    queryPart = BuildAdvancedSearchQuery(queryProperty, lookup, timeZoneOffset);
                    if (string.IsNullOrWhiteSpace(retQuery))
                    {
                        retQuery = "(" + queryPart;
                    }
                    else
                    {
                        retQuery += queryDto.LogicalCondition == LogicalCondition.And ? " AND " : " OR ";
                        retQuery += queryPart;
                    }
                    continue;
                }

                // When the exact key is missing, the first key containing the text after the first
                // dot is used. Example: "Sku.Colour" matches a key containing "Colour". With no
                // match FirstOrDefault yields a default pair whose Value is null, which triggers
                // the return below.
                if (!lookup.TryGetValue(queryProperty.Property, out SearchProperty prop))
                {
                    prop = lookup.Where(l => l.Key.Contains(queryProperty.Property.Substring(queryProperty.Property.IndexOf('.') + 1))).FirstOrDefault().Value;
                    // Rewrites the caller's rule in place to the text before the first dot ("Sku"
                    // in the example). BuildPredicate later passes this as the column name for
                    // extended-property name or Guid matching.
                    queryProperty.Property = queryProperty.Property.Split('.')[0];
                }

                if (prop == null)
                {
                    return null;
                }

                queryPart = BuildPredicate(queryProperty, prop, timeZoneOffset);
                if (string.IsNullOrWhiteSpace(retQuery))
                {
                    retQuery = "(" + queryPart;
                }
                else
                {
                    retQuery += queryDto.LogicalCondition == LogicalCondition.And ? " AND " : " OR ";
                    retQuery += queryPart;
                }

            }
            return retQuery + ")";
        }

        /// <summary>
        /// Builds one leaf comparison. The SearchProperty supplies the column path and value type,
        /// while the rule supplies the raw value, the comparator and the column name used for
        /// extended-property matching.
        /// </summary>
        private string BuildPredicate(CustomDetailedQueryDto queryDto, SearchProperty prop,
            string timeZoneOffset)
        {
            string valueStr = queryDto.Value;
            var comparer = queryDto.Comparator;

            // Either the "NullValue" option or the NullValue comparator discards the typed value,
            // so GetPropertyValue returns the literal "null" and the comparison tests for null.
            if (queryDto.Options == "NullValue")
            {
                valueStr = null;
            }

            if (comparer == ComparisonType.NullValue)
            {
                valueStr = null;
            }

            var value = GetPropertyValue(valueStr, prop.PropertyValueType, timeZoneOffset);
            var colPath = prop.Property;
            var notPreventQueryPartSelect = true;
            // Paths naming extended properties, or listing several comma-separated paths, are
            // fully built here, so the plain comparison at the end is skipped for them.
            if (colPath.Contains("ExtendedProp") || colPath.Contains(","))
            {
                notPreventQueryPartSelect = false;
                var curColPath = colPath;
                if (colPath.Contains(","))
                {
                    var colPartStr = "(";

                    // Each comma-separated path becomes its own clause, ORed together inside one
                    // pair of parentheses. The Length > 1 check puts " OR " only between clauses,
                    // never after the opening "(".
                    var colPartsSplit = curColPath.Split(',');
                    foreach (var colPart in colPartsSplit)
                    {
                        if (colPartStr.Length > 1)
                        {
                            colPartStr += " OR ";
                        }

                        // Paths under SkuExtendedProperties get an "IsSkuLevelProperty=true AND "
                        // condition placed first inside their Any(...).
                        var isExtendedProeprty =
                            colPart.Contains("SkuExtendedProperties");
                        var additonalWhereBeforeExtendedPropertyQuery =
                            isExtendedProeprty ? "IsSkuLevelProperty=true AND " : "";

                        colPartStr += GetWhereExpressionFromExtendedPropertyPath(colPart, queryDto.Property, value,
                            comparer, additonalWhereBeforeExtendedPropertyQuery);
                    }
                    colPath = colPartStr + ")";
                }
                else
                {
                    colPath = GetWhereExpressionFromExtendedPropertyPath(curColPath, queryDto.Property, value, comparer);
                }

            }

            // Navigation properties wrap the path in Any(...) at the first dot. If the path was
            // already built above, its inner comparison carries "~", so GetQueryPart leaves it as
            // it is and only the Any wrapper is added.
            if (prop.IsNavigationProperty)
            {
                colPath = GetWhereExpressionFromListPath(colPath, value, comparer);
                notPreventQueryPartSelect = false;
            }

            if (notPreventQueryPartSelect)
            {
                colPath = GetQueryPart(colPath, value, comparer);
            }

            // Removes every "~" marker left by GetQueryPart, including markers nested inside
            // Any(...) clauses.
            if (colPath.Contains("~"))
            {
                colPath = colPath.Replace("~", "");
            }

            return colPath;
        }


        /// <summary>
        /// For a path containing "ExtendedPropertyValue", matches inside the collection named by
        /// the text before that token: the element must have the wanted extended property, picked
        /// by Id or by name, and its value must satisfy the comparison. Any other path becomes a
        /// plain comparison.
        /// </summary>
        private string GetWhereExpressionFromExtendedPropertyPath(string extendedPropertyValuePath, string columnName,
            string valueStr,
            ComparisonType comparer, string additionalWherePrefix = "")
        {
            //Get right way of selecting extended property
            if (extendedPropertyValuePath.Contains("ExtendedPropertyValue"))
            {
                // Example: "ExtendedProperties.ExtendedPropertyValue.Value", column "Colour",
                // value "\"Red\"" and Equals give
                // ExtendedProperties.Any(ExtendedProperty.Name=="Colour" AND
                // ExtendedPropertyValue.Value=="Red"~).
                string[] colParts = extendedPropertyValuePath.Split(new string[] { "ExtendedPropertyValue" },
                    StringSplitOptions.None);
                var rightVal = $"ExtendedPropertyValue{colParts[1]}";
                rightVal = GetQueryPart(rightVal, valueStr, comparer);

                // Takes the text after "Guid(" up to the first ")" and trims quotes and spaces.
                // The Id form is used only if that text parses as a Guid; otherwise the whole
                // column name is matched as a name literal.
                if (columnName.Contains("Guid(") && Guid.TryParse(columnName.Substring(columnName.IndexOf("Guid(") + 5).Split(')')[0].Trim('"', '\'', ' '), out Guid extendedPropertyId))
                {
                    // It is an Id thing
                    return
                        $"{colParts[0]}Any({additionalWherePrefix}ExtendedProperty.Id==Guid(\"{extendedPropertyId}\") AND {rightVal})";
                }
                // It is a name thing
                return $"{colParts[0]}Any({additionalWherePrefix}ExtendedProperty.Name=={ToStringLiteral(columnName)} AND {rightVal})";
            }
            return GetQueryPart(extendedPropertyValuePath, valueStr, comparer);
        }

        /// <summary>
        /// Splits the path at its first dot. "Tags.Name" with Equals and "\"x\"" gives
        /// Tags.Any(Name=="x"~), so the comparison runs against each element's member.
        /// </summary>
        private string GetWhereExpressionFromListPath(string listPropertyValuePath, string valueStr,
            ComparisonType comparer)
        {
            string[] colParts = listPropertyValuePath.Split(new string[] { "." },
                StringSplitOptions.None);
            var rightVal = $"{listPropertyValuePath.Substring(listPropertyValuePath.IndexOf(".") + 1)}";
            rightVal = GetQueryPart(rightVal, valueStr, comparer);

            return $"{listPropertyValuePath.Substring(0,listPropertyValuePath.IndexOf(".") + 1)}Any({rightVal})";
        }

        /// <summary>
        /// Appends the operator and value to a column path and marks the result with "~". Input
        /// that already carries the marker is returned unchanged, so repeated wrapping never
        /// compares twice. Example: "Price", "10", GreaterThan give "Price&gt;10~".
        /// </summary>
        private string GetQueryPart(string queryPart, string valueStr, ComparisonType comparer)
        {
            if (queryPart.Contains("~"))
            {
                return queryPart;
            }

            switch (comparer)
            {
                case ComparisonType.Equals:
                case ComparisonType.NullValue:
                    queryPart = queryPart + "==" + valueStr;
                    break;
                case ComparisonType.NotEquals:
                    // Not-equals also matches rows where the column is null, so nulls are not
                    // silently dropped.
                    queryPart = $"({queryPart} != {valueStr} OR {queryPart} == null)";
                    break;
                case ComparisonType.Contains:
                    queryPart = queryPart + ".Contains(" + valueStr + ")";
                    break;
                case ComparisonType.DoesNotContain:
                    queryPart = "!" + queryPart + ".Contains(" + valueStr + ")";
                    break;
                // The operands are reversed here: the value, typically a list literal, must
                // contain the column's value.
                case ComparisonType.ContainedIn:
                    queryPart = valueStr + ".Contains(" + queryPart + ")";
                    break;
                case ComparisonType.NotContainedIn:
                    queryPart = "!" + valueStr + ".Contains(" + queryPart + ")";
                    break;
                case ComparisonType.LessThan:
                    queryPart = queryPart + "<" + valueStr;
                    break;
                case ComparisonType.LessThanOrEqualTo:
                    queryPart = queryPart + "<=" + valueStr;
                    break;
                case ComparisonType.GreaterThan:
                    queryPart = queryPart + ">" + valueStr;
                    break;
                case ComparisonType.GreaterThanOrEqualTo:
                    queryPart = queryPart + ">=" + valueStr;
                    break;
            }

            // The marker is appended even when no case matched, in which case the path is returned
            // with no comparison added.
            queryPart += "~";

            return queryPart;
        }

        /// <summary>
        /// Formats a raw string as a literal in the filter syntax for the property's type. A null
        /// value gives "null". A value that fails to parse for a typed case gives null. Types with
        /// no case become quoted string literals.
        /// </summary>
        private static string GetPropertyValue(string value, Type propertyType, string timeZoneOffset = "")
        {
            string retValue = null;
            if (value == null)
            {
                return "null";
            }
            string propertyTypeName = propertyType.FullName;
            // Any generic type is handled by its first type argument, so Nullable<DateTime> is
            // treated as DateTime.
            if (propertyType.GenericTypeArguments.Length > 0)
            {
                propertyTypeName = propertyType.GenericTypeArguments[0].FullName;
            }

            switch (propertyTypeName)
            {
                case BoolTypeName:
                    var bval = false;
                    if (bool.TryParse(value, out bval))
                    {
                        retValue = bval.ToString();
                    }
                    break;
                case DateTimeTypeName:
                case DateTimeOffsetTypeName:
                    // Supports relative dates such as "today", "today+3" and "today-2". Index 5
                    // holds the sign and the digits from index 6 are the day count; digits that
                    // fail to parse leave an offset of 0. The date starts from today's UTC date.
                    if (value.ToLower().Contains("today"))
                    {
                        var todayDateTime = DateTime.UtcNow.Date;
                        if (value.Length > 5)
                        {
                            if (value[5] == '+' || value[5] == '-')
                            {
                                var num = 0;
                                int.TryParse(value.Substring(6), out num);
                                if (value[5] == '+')
                                {
                                    todayDateTime = todayDateTime.AddDays(num);
                                } else
                                {
                                    todayDateTime = todayDateTime.AddDays(-num);
                                }
                            }
                        }

                        // The offset is read as whole minutes and negated before use. Example:
                        // "-600" becomes a +600 minute (+10:00) span. Text that fails to parse
                        // counts as 0.
                        if (!string.IsNullOrEmpty(timeZoneOffset))
                        {
                            var intTzOffset = 0;
                            int.TryParse(timeZoneOffset, out intTzOffset);
                            todayDateTime = todayDateTime.ConvertDateTimeToTimeZone(new TimeSpan(0, -intTzOffset, 0).GetCustomTimeZoneFromOffset());
                        } else
                        {
                            // With no offset given, the system time zone whose display name
                            // contains "Sydney" is used.
                            todayDateTime = todayDateTime.ConvertDateTimeToTimeZone(TimeZoneInfo.GetSystemTimeZones().Where(t=>t.DisplayName.Contains("Sydney")).SingleOrDefault());
                        }

                        value = todayDateTime.ToIsoDateTimeString();
                    }

                    var dateVal = DateTime.MinValue;
                    // An unspecified kind is stamped as UTC without shifting the clock time. Local
                    // or UTC values are converted to UTC.
                    if (DateTime.TryParse(value, out dateVal))
                    {
                        if (dateVal.Kind == DateTimeKind.Unspecified)
                        {
                            dateVal = DateTime.SpecifyKind(dateVal, DateTimeKind.Utc);
                        }
                        else
                        {
                            dateVal = dateVal.ToUniversalTime();
                        }
                        // Only whole seconds are kept, so milliseconds in the input are dropped.
                        // DateTimeOffset properties get the same value wrapped in
                        // DateTimeOffset(...).
                        retValue = string.Format("DateTime({0}, {1}, {2}, {3}, {4}, {5})",
                            dateVal.Year, dateVal.Month, dateVal.Day, dateVal.Hour, dateVal.Minute, dateVal.Second);

                        if (propertyTypeName == DateTimeOffsetTypeName)
                        {
                            retValue = string.Format("DateTimeOffset({0})", retValue);
                        }
                    }
                    break;
                case DecimalTypeName:
                // Decimal values are also parsed and printed as double.
                case DoubleTypeName:
                    var doubleVal = 0.0;
                    if (double.TryParse(value, out doubleVal))
                    {
                        retValue = doubleVal.ToString();
                    }
                    break;
                case FloatTypeName:
                    var floatVal = 0.0f;
                    if (float.TryParse(value, out floatVal))
                    {
                        retValue = floatVal.ToString();
                    }
                    break;
                case GuidTypeName:
                    var guidVal = Guid.Empty;
                    // For a value containing "][", only the text before the first "]" is parsed as
                    // the Guid.
                    if (value.Contains("]["))
                    {
                        value = value.Substring(0, value.IndexOf("]"));
                    }
                    if (Guid.TryParse(value, out guidVal))
                    {
                        retValue = "Guid(\"" + guidVal.ToString() + "\")";
                    }
                    break;
                case IntegerTypeName:
                    var intVal = 0;
                    if (int.TryParse(value, out intVal))
                    {
                        retValue = intVal.ToString();
                    }
                    break;
                default:
                    retValue = ToStringLiteral(value);
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. The reverse order would double the
        /// backslashes added for quotes. Example: a"b\ becomes "a\"b\\".
        /// </summary>
        private static string ToStringLiteral(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }


    }
}
