/*
 * Turns stored extended-property values into typed values and walks property paths over arbitrary
 * objects to fill format strings. GetExtPropValue(object) dispatches on runtime type to per-DTO
 * overloads. These feed a private converter that parses the stored string according to
 * TemplateDataTypes, or that returns an attached reference object for Item, Place, Person and
 * Collection types. EvaluateDtoProperty resolves a path segment by segment using reflection,
 * ExpandoObject and JObject lookups, dynamic LINQ lambdas and a JSON-described method call syntax.
 * Any segment it cannot resolve makes it return the whole path string. BuildDtoOutputString
 * evaluates each path, applies optional value mappings and passes the results to string.Format.
 */
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.CustomTypeProviders;
using System.Linq.Expressions;
using static Melvetor.Squid.Lite.Extensions.ReflectionExtensions;

namespace Torrimex.Common.Utilities
{
    /// <summary>
    /// Registered with the dynamic LINQ type provider so expression strings can call
    /// GetExtPropValue and the other helpers.
    /// </summary>
    [DynamicLinqType]
    public static class ExtendedPropertyHelpers
    {
        /// <summary>
        /// Null input and unrecognised types fall through every check and return null.
        /// EvaluateDtoProperty relies on this for its GetExtPropValue step.
        /// </summary>
        public static object GetExtPropValue(this object extPropDto)
        {
            if (extPropDto is ReadItemExtendedPropertyDto)
            {
                var extProp = extPropDto as ReadItemExtendedPropertyDto;
                return GetExtPropValue(extProp);
            }
            if (extPropDto is ReadSkuExtendedPropertyDto)
            {
                var extProp = extPropDto as ReadSkuExtendedPropertyDto;
                return GetExtPropValue(extProp);
            }
            if (extPropDto is ReadCollectionExtendedPropertyDto)
            {
                var extProp = extPropDto as ReadCollectionExtendedPropertyDto;
                return GetExtPropValue(extProp);
            }
            if (extPropDto is OrderSkuExtendedPropertyDto)
            {
                var extProp = extPropDto as OrderSkuExtendedPropertyDto;
                return GetExtPropValue(extProp);
            }
            if (extPropDto is GenericReadExtendedPropertyDto)
            {
                var extProp = extPropDto as GenericReadExtendedPropertyDto;
                return GetExtPropValue(extProp);
            }
            if (extPropDto is IntegrationExtendedProperty)
            {
                var extProp = extPropDto as IntegrationExtendedProperty;
                return GetExtPropValue(extProp);
            }
            if (extPropDto is ReadEntityExtendedPropertyDto)
            {
                var extProp = extPropDto as ReadEntityExtendedPropertyDto;
                return GetExtPropValue(extProp);
            }
            return null;
        }

        /// <summary>
        /// With only two arguments, overload resolution prefers the private (type, string)
        /// converter over the overloads whose optional reference parameters would be defaulted.
        /// Item, Place, Person and Collection values therefore come back as the raw stored string.
        /// </summary>
        public static object GetExtPropValue(this ReadItemExtendedPropertyDto extPropDto)
        {
            return GetExtPropValue(extPropDto.DataType.Value, extPropDto.Value);
        }

        public static object GetExtPropValue(this ReadSkuExtendedPropertyDto extPropDto)
        {
            return GetExtPropValue(extPropDto.ExtendedPropertyDataType.Value, extPropDto.Value);
        }

        /// <summary>
        /// ExtendedPropertyDataType is nullable here (see IsReferenceTypeExtendedProperty), so
        /// .Value throws when no data type is set.
        /// </summary>
        public static object GetExtPropValue(this ReadEntityExtendedPropertyDto extPropDto)
        {
            return GetExtPropValue(extPropDto.ExtendedPropertyDataType.Value, extPropDto.Value);
        }

        public static object GetExtPropValue(this OrderSkuExtendedPropertyDto extPropDto)
        {
            return GetExtPropValue(extPropDto.DataType, extPropDto.Value);
        }

        public static object GetExtPropValue(this GenericReadExtendedPropertyDto extPropDto)
        {
            return GetExtPropValue(extPropDto.DataType.Value, extPropDto.Value);
        }

        public static object GetExtPropValue(this ReadCollectionExtendedPropertyDto extPropDto)
        {
            // The attached Item, Place, Person and Collection objects are passed along, so
            // reference-typed properties resolve to those objects rather than to the stored
            // string.
            return GetExtPropValue(extPropDto.ExtendedPropertyDataType.Value, extPropDto.Value, extPropDto.Item, extPropDto.Place, extPropDto.Person, extPropDto.Collection);
        }

        public static object GetExtPropValue(this IntegrationExtendedProperty extPropDto)
        {
            // If the text does not parse, the variable keeps the enum's zero value, and that value
            // still goes through the switch below.
            TemplateDataTypes ExtendedPropertyDataType;
            Enum.TryParse<TemplateDataTypes>(extPropDto.ExtendedPropertyDataType, out ExtendedPropertyDataType);

            return GetExtPropValue(ExtendedPropertyDataType, extPropDto.ExtendedPropertyValue, extPropDto.Item, extPropDto.Place, extPropDto.Person, extPropDto.Collection);
        }

        /// <summary>
        /// Scalar types delegate to the string converter. The four reference types return the
        /// matching attached integration object, which may be null. Any other enum value yields
        /// null.
        /// </summary>
        private static object GetExtPropValue(TemplateDataTypes ExtendedPropertyDataType, string ExtendedPropertyValue, ItemIntegrationDto Item = null, PlaceIntegrationDto Place = null, PersonIntegrationDto Person = null, CollectionIntegrationDto Collection = null)
        {
            switch (ExtendedPropertyDataType)
            {
                case TemplateDataTypes.None:
                case TemplateDataTypes.DateTime:
                case TemplateDataTypes.Date:
                case TemplateDataTypes.Long:
                case TemplateDataTypes.Decimal:
                case TemplateDataTypes.Boolean:
                case TemplateDataTypes.String:
                case TemplateDataTypes.SingleSelect:
                case TemplateDataTypes.DateOnly:
                case TemplateDataTypes.TimeOnly:
                case TemplateDataTypes.Time:
                case TemplateDataTypes.Timestamp:
                case TemplateDataTypes.MultiSelect:
                case TemplateDataTypes.Code:
                    return GetExtPropValue(ExtendedPropertyDataType, ExtendedPropertyValue);
                case TemplateDataTypes.Item:
                    return Item;
                case TemplateDataTypes.Place:
                    return Place;
                case TemplateDataTypes.Person:
                    return Person;
                case TemplateDataTypes.Collection:
                    return Collection;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mirrors the integration overload for summary DTOs; the branching is identical.
        /// </summary>
        private static object GetExtPropValue(TemplateDataTypes ExtendedPropertyDataType, string ExtendedPropertyValue, CItemSummaryDto Item = null, CPlaceSummaryDto Place = null, CPersonSummaryDto Person = null, CCollectionSummaryDto Collection = null)
        {
            switch (ExtendedPropertyDataType)
            {
                case TemplateDataTypes.None:
                case TemplateDataTypes.DateTime:
                case TemplateDataTypes.Date:
                case TemplateDataTypes.Long:
                case TemplateDataTypes.Decimal:
                case TemplateDataTypes.Boolean:
                case TemplateDataTypes.String:
                case TemplateDataTypes.SingleSelect:
                case TemplateDataTypes.DateOnly:
                case TemplateDataTypes.TimeOnly:
                case TemplateDataTypes.Time:
                case TemplateDataTypes.Timestamp:
                case TemplateDataTypes.MultiSelect:
                case TemplateDataTypes.Code:
                    return GetExtPropValue(ExtendedPropertyDataType, ExtendedPropertyValue);
                case TemplateDataTypes.Item:
                    return Item;
                case TemplateDataTypes.Place:
                    return Place;
                case TemplateDataTypes.Person:
                    return Person;
                case TemplateDataTypes.Collection:
                    return Collection;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Parses the stored string according to its declared type. When a parse fails, control
        /// breaks out of the switch to the final null, so an unparseable value becomes null rather
        /// than the original text.
        /// </summary>
        private static object GetExtPropValue(TemplateDataTypes ExtendedPropertyDataType, string ExtendedPropertyValue)
        {
            switch (ExtendedPropertyDataType)
            {
                case TemplateDataTypes.DateTime:
                case TemplateDataTypes.Date:
                case TemplateDataTypes.DateOnly:
                case TemplateDataTypes.TimeOnly:
                case TemplateDataTypes.Time:
                case TemplateDataTypes.Timestamp:
                    // AssumeUniversal alone makes DateTime.TryParse convert to local time with
                    // Kind Local. ToUniversalTime turns it back, so every date kind comes out as a
                    // UTC DateTime.
                    if (DateTime.TryParse(ExtendedPropertyValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsedDate))
                    {
                        return parsedDate.ToUniversalTime();
                    }
                    break;
                // None, Code and every enum value not listed elsewhere (SingleSelect and
                // MultiSelect included) return the raw string.
                case TemplateDataTypes.None:
                case TemplateDataTypes.Code:
                default:
                    return ExtendedPropertyValue;
                case TemplateDataTypes.Long:
                    // NumberStyles.Integer rejects group separators and decimals, so "1,000"
                    // becomes null. The decimal case uses NumberStyles.Number, which turns
                    // "1,234.50" into 1234.50m.
                    if (long.TryParse(ExtendedPropertyValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long parsedLong))
                    {
                        return parsedLong;
                    }
                    break;
                case TemplateDataTypes.Decimal:
                    if (decimal.TryParse(ExtendedPropertyValue, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal parsedDecimal))
                    {
                        return parsedDecimal;
                    }
                    break;
                case TemplateDataTypes.Boolean:
                    // bool.TryParse accepts "true" or "false" in any letter case; "1" or "yes"
                    // become null.
                    if (bool.TryParse(ExtendedPropertyValue, out bool parsedBool))
                    {
                        return parsedBool;
                    }
                    break;
                case TemplateDataTypes.String:
                    return ExtendedPropertyValue;

                case TemplateDataTypes.Item:
                case TemplateDataTypes.Person:
                case TemplateDataTypes.Place:
                case TemplateDataTypes.Collection:
                    return ExtendedPropertyValue;
            }

            // Reached only after a failed date, long, decimal or boolean parse.
            return null;
        }

        /// <summary>
        /// True only when a data type is set and is one of the four reference types; an unset type
        /// is false.
        /// </summary>
        public static bool IsReferenceTypeExtendedProperty(this ReadEntityExtendedPropertyDto extProp)
        {
            if (extProp.ExtendedPropertyDataType.HasValue)
            {
                return extProp.ExtendedPropertyDataType.Value == TemplateDataTypes.Item ||
                    extProp.ExtendedPropertyDataType.Value == TemplateDataTypes.Place ||
                    extProp.ExtendedPropertyDataType.Value == TemplateDataTypes.Person ||
                    extProp.ExtendedPropertyDataType.Value == TemplateDataTypes.Collection;
            }

            return false;
        }

        /// <summary>
        /// Placeholders in formatString index into formatProperties in list order; string.Format
        /// throws if a placeholder number exceeds the list. For example, with path "Status"
        /// yielding 1, mappings {"1": "Active"} and format "State: {0}", the result is "State:
        /// Active". An unresolved path prints the path text itself.
        /// </summary>
        public static string BuildDtoOutputString(this object payload, List<string> formatProperties, string formatString, Dictionary<string, string> mappings = null)
        {
            var outputString = "";
            var outputParameters = new List<object>();
            foreach (var property in formatProperties)
            {
                // A null result becomes an empty string, so the mapping lookup below never
                // receives a null key.
                var propVal = EvaluateDtoProperty(payload, property)?.ToString() ?? String.Empty;
                if (mappings != null)
                {
                    if (mappings.ContainsKey(propVal))
                    {
                        propVal = mappings[propVal];
                    }
                }
                outputParameters.Add(propVal);
            }

            outputString = string.Format(formatString, outputParameters.ToArray());
            return outputString;
        }

        public static object EvaluateDtoProperty(this object obj, string formatString)
        {
            if (string.IsNullOrEmpty(formatString))
            {
                return formatString;
            }

            // The walk is used for dotted paths and for names that are not direct properties of
            // obj. A plain top-level property name takes the simple lookup in the else branch.
            if (formatString.Contains('.') || !obj.HasProperty(p => p == formatString))
            {
                // Structured mode is triggered by a JSON parameter list marker or by '~'. In that
                // mode the path is split on every '.', and '~' stands for a literal dot inside a
                // segment, restored just below. Otherwise the path is split by SplitFormatString.
                bool usingStructuredInputs = formatString.RemoveWhitespace().Contains("[{\"Type\":") || formatString.Contains('~'); // Ensure this is a super unlikely representation
                var propertySplit = usingStructuredInputs ? formatString.Split('.') : formatString.SplitFormatString().ToArray();
                object outProperty = obj;

                // Starts as a non-null placeholder so the null check passes on the first segment.
                // After that, a segment resolving to null stops the walk and the method returns
                // null. For example, "Customer.Name" with a null Customer returns null, not the
                // path.
                var result = new object();
                for (int i = 0; i < propertySplit.Count(); i++)
                {
                    if (result == null) break;

                    var propertyLevel = propertySplit[i].Replace('~', '.');

                    if (!string.IsNullOrEmpty(propertyLevel))
                    {
                        // A segment wrapped in backslashes is an expression. Structured mode
                        // instantiates the type the text resolves to. Otherwise the text is
                        // compiled as a dynamic LINQ lambda whose single parameter "_" is the
                        // current object, and its result becomes the new current object.
                        if (propertyLevel.StartsWith("\\"))
                        {
                            if (usingStructuredInputs)
                            {
                                var expression = propertyLevel.TrimStart('\\').TrimEnd('\\');
                                result = System.Activator.CreateInstance(ReflectionExtensions.GetType(expression, null));
                            }
                            else
                            {
                                var expression = propertyLevel.TrimStart('\\').TrimEnd('\\');
                                var param = Expression.Parameter(outProperty.GetType(), "_");
                                var lambdaExpression = System.Linq.Dynamic.Core.DynamicExpressionParser.ParseLambda(new[] { param }, null, expression, Array.Empty<object>());
                                var delegateExpression = lambdaExpression.Compile();
                                result = delegateExpression.DynamicInvoke(outProperty);
                            }
                            outProperty = result;
                        }
                        else
                        {
                            // The segment after an ExtendedPropertyList segment is read as a
                            // property name. The entry with that Name is converted through
                            // GetExtPropValue, and the name segment is skipped. An unknown name
                            // ends the walk with the path string. A name containing '(' falls
                            // through to the generic handling below.
                            if (propertyLevel.Contains("ExtendedPropertyList"))
                            {
                                if (ReflectionExtensions.GetProperty(outProperty, p => p.Contains("ExtendedPropertyList")) is IEnumerable extPropList)
                                {
                                    var extPropName = propertySplit[i + 1];
                                    if (!extPropName.Contains('('))
                                    {
                                        if (ReflectionExtensions.Any(extPropList, "Name", extPropName))
                                        {
                                            var extProp = extPropList != null ? ReflectionExtensions.FirstOrDefault(extPropList, "Name", extPropName) : null;
                                            result = extProp?.GetExtPropValue();
                                            outProperty = result;
                                            i = i + 1;
                                        }
                                        else
                                        {
                                            result = formatString;
                                            break;
                                        }
                                        continue;
                                    }
                                }
                            }

                            // A segment that is not a property of the current object is tried as
                            // an expression or a method call. If that fails, the whole path string
                            // is returned.
                            if (!outProperty.HasProperty(p => p == propertyLevel))
                            {
                                // Non-structured mode compiles the segment as a dynamic LINQ
                                // lambda over "_", typed as the current object's runtime type;
                                // collections are passed as IEnumerable. A parse or invoke
                                // exception is traced and falls through to the not-found result.
                                if (!usingStructuredInputs)
                                {
                                    try
                                    {
                                        if (ReflectionExtensions.IsNonStringEnumerable(outProperty))
                                        {
                                            var enumerable = outProperty as IEnumerable;
                                            var param = Expression.Parameter(enumerable.GetType(), "_");
                                            var lambdaExpression = System.Linq.Dynamic.Core.DynamicExpressionParser.ParseLambda(new[] { param }, null, propertyLevel, Array.Empty<object>());
                                            var delegateExpression = lambdaExpression.Compile();
                                            result = delegateExpression.DynamicInvoke(enumerable);
                                        }
                                        else
                                        {
                                            var param = Expression.Parameter(outProperty.GetType(), "_");
                                            var lambdaExpression = System.Linq.Dynamic.Core.DynamicExpressionParser.ParseLambda(new[] { param }, null, propertyLevel, Array.Empty<object>());
                                            var delegateExpression = lambdaExpression.Compile();
                                            result = delegateExpression.DynamicInvoke(outProperty);
                                        }
                                        outProperty = result;
                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        Trace.WriteLine("Error invoking dynamic expression " + JsonConvert.SerializeObject(ex));
                                    }
                                }

                                // Structured segments look like Name([{"Type": ...}]). The JSON
                                // between '(' and the final character is a list of
                                // InvokeParameter, each supplying a value and a type. Without '('
                                // the segment is treated as a method with no parameters.
                                if (usingStructuredInputs)
                                {
                                    string methodName = propertyLevel;
                                    var invokeParameterValues = new List<object>();
                                    var invokeParameterTypes = new List<Type>();
                                    if (propertyLevel.IndexOf('(') > 0)
                                    {
                                        int openBracketIndex = propertyLevel.IndexOf('(');
                                        string invokeParameterMetaJson = propertyLevel.Substring(openBracketIndex + 1, propertyLevel.Length - openBracketIndex - 2);
                                        var metaInvokeParameters = JsonConvert.DeserializeObject<List<InvokeParameter>>(invokeParameterMetaJson);

                                        if (metaInvokeParameters != null && metaInvokeParameters.Count > 0)
                                        {
                                            foreach (var metaInvokeParameter in metaInvokeParameters)
                                            {
                                                invokeParameterValues.Add(metaInvokeParameter.GetParamterValue());
                                                invokeParameterTypes.Add(metaInvokeParameter.GetParameterType());
                                            }
                                        }

                                        methodName = propertyLevel.Substring(0, propertyLevel.IndexOf('('));
                                    }

                                    // A public method of that name on the current object's type is
                                    // invoked with the overload that matches the collected
                                    // parameter types.
                                    if (outProperty.GetType().GetMethods().ToList().Any(m => m.Name == methodName))
                                    {
                                        result = outProperty.GetType().GetMethod(methodName, invokeParameterTypes.ToArray()).Invoke(outProperty, invokeParameterValues.ToArray());
                                        outProperty = result;
                                        continue;
                                    }
                                    else if (methodName == "First")
                                    {
                                        try
                                        {
                                            result = invokeParameterValues.Count > 0 ? ((IEnumerable)outProperty).AsQueryable().First((string)invokeParameterValues[invokeParameterTypes.IndexOf(invokeParameterTypes.First(p => p == typeof(string)))]) : ((IEnumerable)outProperty).AsQueryable().First();
                                            outProperty = result;
                                        }
                                        catch (Exception)
                                        {
                                            result = formatString;
                                            break;
                                        }
                                        continue;
                                    }
                                    else if (methodName == "FirstOrDefault")
                                    {
                                        // An empty or unmatched sequence gives null, which stops
                                        // the walk on the next segment and makes the method return
                                        // null.
                                        result = invokeParameterValues.Count > 0 ? ((IEnumerable)outProperty).AsQueryable().FirstOrDefault((string)invokeParameterValues[invokeParameterTypes.IndexOf(invokeParameterTypes.First(p => p == typeof(string)))]) : ((IEnumerable)outProperty).AsQueryable().FirstOrDefault();
                                        outProperty = result;
                                        continue;
                                    }
                                    else if (methodName == "Where")
                                    {
                                        // Where and Select need a parameter. Without one, they
                                        // drop to the not-found result below.
                                        if (invokeParameterValues.Count > 0)
                                        {
                                            result = ((IEnumerable)outProperty).AsQueryable().Where((string)invokeParameterValues[invokeParameterTypes.IndexOf(invokeParameterTypes.First(p => p == typeof(string)))]);
                                            outProperty = result;
                                            continue;
                                        }
                                    }
                                    else if (methodName == "Select")
                                    {
                                        if (invokeParameterValues.Count > 0)
                                        {
                                            result = ((IEnumerable)outProperty).AsQueryable().Select((string)invokeParameterValues[invokeParameterTypes.IndexOf(invokeParameterTypes.First(p => p == typeof(string)))]);
                                            outProperty = result;
                                            continue;
                                        }
                                    }
                                    else if (methodName == "Any")
                                    {
                                        // The result is a bool, so any later segment is resolved
                                        // against that bool.
                                        result = invokeParameterValues.Count > 0 ? ((IEnumerable)outProperty).AsQueryable().Any((string)invokeParameterValues[invokeParameterTypes.IndexOf(invokeParameterTypes.First(p => p == typeof(string)))]) : ((IEnumerable)outProperty).AsQueryable().Any();
                                        outProperty = result;
                                        continue;
                                    }
                                    else if (methodName == "GetExtPropValue")
                                    {
                                        // A null extended-property value is treated as not found
                                        // rather than as a null result.
                                        result = outProperty.GetExtPropValue();
                                        if (result != null)
                                        {
                                            outProperty = result;
                                            continue;
                                        }
                                    }
                                }

                                // The unchanged path string is the signal for an unresolved path;
                                // BuildDtoOutputString prints it as the value.
                                Trace.WriteLine($"Could not find property {formatString}. ");
                                result = formatString;
                                break;
                            }
                            else
                            {
                                // foundProp becomes true when the segment cannot be read, and that
                                // ends the walk with the path string.
                                var foundProp = false;
                                if (outProperty.GetType() == typeof(ExpandoObject))
                                {
                                    // An ExpandoObject's members are read through its dictionary
                                    // interface, keyed by the segment name.
                                    if (outProperty is IDictionary<string, object> exObj && exObj.ContainsKey(propertyLevel))
                                    {
                                        result = exObj[propertyLevel];
                                    }
                                    else
                                    {
                                        foundProp = true;
                                    }
                                }
                                else if (outProperty.GetType() == typeof(Newtonsoft.Json.Linq.JObject))
                                {
                                    // Indexing a JObject gives a JToken, so any later segments run
                                    // against that token.
                                    var jobj = Newtonsoft.Json.Linq.JObject.FromObject(outProperty);
                                    if (jobj != null && jobj.ContainsKey(propertyLevel))
                                    {
                                        result = jobj[propertyLevel];
                                    }
                                    else
                                    {
                                        foundProp = true;
                                    }
                                }
                                else if (outProperty.HasProperty(p => p == propertyLevel))
                                {
                                    // A property that exists but holds null becomes the current
                                    // value and ends the walk as null on the next iteration.
                                    result = outProperty.GetProperty(p => p == propertyLevel);
                                }
                                else
                                {
                                    foundProp = true;
                                }

                                if (!foundProp)
                                {
                                    outProperty = result;
                                }
                                else
                                {
                                    result = formatString;
                                    break;
                                }
                            }

                        }
                    }

                }
                // The result is the final value, null from a null link or an empty FirstOrDefault,
                // or the original path when a segment could not be resolved.
                return result;
            }
            else
            {
                // Single-name lookup on obj, using the same ExpandoObject, JObject and reflection
                // order as the walk; a missing name returns the name itself.
                object result = null;
                var foundProp = false;

                if (obj.GetType() == typeof(ExpandoObject))
                {
                    if (obj is IDictionary<string, object> exObj && exObj.ContainsKey(formatString))
                    {
                        result = exObj[formatString];
                    }
                    else
                    {
                        foundProp = true;
                    }
                }
                else if (obj.GetType() == typeof(Newtonsoft.Json.Linq.JObject))
                {
                    var jobj = Newtonsoft.Json.Linq.JObject.FromObject(obj);
                    if (jobj != null && jobj.ContainsKey(formatString))
                    {
                        result = jobj[formatString];
                    }
                    else
                    {
                        foundProp = true;
                    }
                }
                else if (obj.HasProperty(p => p == formatString))
                {
                    result = obj.GetProperty(p => p == formatString);
                }
                else
                {
                    foundProp = true;
                }

                if (!foundProp)
                {
                    return result;
                }
                else
                {
                    return formatString;
                }
            }
        }
    }
}
