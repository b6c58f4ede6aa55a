/*
 * Turns uploaded text into typed values and into comparable key strings, then checks those keys
 * against lists of existing keys. The converters use TryParse and so never throw on bad text:
 * unparsable input becomes a fallback (Guid.Empty, 0, false, DateTime.MinValue), while the
 * nullable variants turn only null or empty text into null. GetKeyString normalizes text per
 * template data type through those converters and the To...String formatters, and the typed
 * GetKeyString overloads produce the same formats from typed values, so ExistsIn can compare an
 * uploaded value with stored ones as plain strings.
 */
using Navigator.SharedKernel.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Navigator.SharedKernel.GlobalHelpers
{
    public static class FileImportExtensions
    {
        #region Converter methods
        public static Guid ToGuid(this string str)
        {
            return Guid.TryParse(str, out Guid g) ? g : Guid.Empty;
        }

        /// <summary>
        /// Only null or empty text maps to null; non-empty text that is not a Guid, such as "abc",
        /// gives Guid.Empty rather than null.
        /// </summary>
        public static Guid? ToNullableGuid(this string str)
        {
            return string.IsNullOrEmpty(str) ? (Guid?)null : str.ToGuid();
        }

        /// <summary>
        /// Normalizes to UTC: text with no zone information parses as Unspecified and is only
        /// relabelled, so 08:00 stays 08:00 UTC, while text carrying an offset or Z parses into
        /// local time and is converted back to UTC.
        /// </summary>
        public static DateTime ToDateTime(this string dateStr)
        {
            if (DateTime.TryParse(dateStr, out DateTime dt))
            {
                if (dt.Kind == DateTimeKind.Unspecified)
                {
                    dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                }
                else
                {
                    dt = dt.ToUniversalTime();
                }
            }
            // After a failed parse dt holds default(DateTime), so the result is DateTime.MinValue
            // with Kind Unspecified.
            return dt;
        }

        public static DateTime? ToNullableDateTime(this string dateStr)
        {
            return string.IsNullOrEmpty(dateStr) ? (DateTime?)null : dateStr.ToDateTime();
        }

        /// <summary>
        /// Integer-only parsing, so "12.5", "1e3", null and text beyond the long range all return
        /// 0.
        /// </summary>
        public static long ToNumber(this string str)
        {
            return long.TryParse(str, out long v) ? v : 0;
        }

        public static long? ToNullableNumber(this string str)
        {
            return string.IsNullOrEmpty(str) ? (long?)null : str.ToNumber();
        }

        /// <summary>
        /// Parsing follows the current culture's decimal separator; any failure returns 0.
        /// </summary>
        public static decimal ToDecimal(this string str)
        {
            return decimal.TryParse(str, out decimal d) ? d : 0;
        }

        public static decimal? ToNullableDecimal(this string str)
        {
            return string.IsNullOrEmpty(str) ? (decimal?)null : str.ToDecimal();
        }

        /// <summary>
        /// Only "true" or "false" in any letter case parse, so "1" or "yes" returns false.
        /// </summary>
        public static bool ToBool(this string str)
        {
            return bool.TryParse(str, out bool b) ? b : false;
        }
        public static bool? ToNullableBool(this string str)
        {
            return string.IsNullOrEmpty(str) ? (bool?)null : str.ToBool();
        }
        #endregion

        #region Normalize methods

        /// <summary>
        /// Normalize strings into keys 
        /// </summary>
        /// <param name="uploadValue"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static string GetKeyString(this string uploadValue, TemplateDataTypes dataType, TemplateDataTypes? mappedDataType = null)
        {
            // Null and empty input come back unchanged, so null stays null here, unlike the plain
            // string overload, which turns null into an empty string.
            if (string.IsNullOrEmpty(uploadValue)) return uploadValue;

            switch (dataType)
            {
                case TemplateDataTypes.Decimal:
                    // Fixed format keeps equal values equal as keys: "2", "2.00" and "2.0" all
                    // become "2.0"; further decimals are kept, so "1.25" stays "1.25".
                    return uploadValue.ToDecimal().ToDecimalString();

                // Reformats through long: "007" becomes "7", and non-integer text such as "2.5"
                // becomes "0".
                case TemplateDataTypes.Number:
                    return uploadValue.ToNumber().ToNumberString();

                case TemplateDataTypes.String:
                case TemplateDataTypes.LotNumber:
                    return uploadValue;

                // Date-like values keep their uploaded text and are not reformatted into the
                // yyyy-MM-ddTHH:mm:ssK form the DateTime overloads produce.
                case TemplateDataTypes.Date:
                case TemplateDataTypes.DateTime:
                case TemplateDataTypes.ProductionDate:
                case TemplateDataTypes.PackagingDate:
                case TemplateDataTypes.SellByDate:
                case TemplateDataTypes.ExpirationDate:
                    return uploadValue;

                case TemplateDataTypes.SelectList:
                    return uploadValue;

                case TemplateDataTypes.Bool:
                    return uploadValue.ToBool().ToBoolString();

                case TemplateDataTypes.Item:
                case TemplateDataTypes.Person:
                case TemplateDataTypes.Place:
                case TemplateDataTypes.Collection:
                     // if data type is reference then first time we need to check id mapped property type
                     // after first time there will be no mapped type to cross check
                    if (!mappedDataType.HasValue)
                    {
                        // Without a mapping, a parseable Guid is rewritten in lowercase hyphenated
                        // form, so different spellings of one id give the same key; other text
                        // passes through unchanged.
                        var g = uploadValue.ToGuid();
                        return g != Guid.Empty ? g.ToGuidString() : uploadValue;
                    }
                    else
                    {
                        // The recursive call passes no mapped type, so it stops after one level;
                        // for example, an Item mapped to Number turns "007" into "7".
                        return uploadValue.GetKeyString(mappedDataType.Value);
                    }

                default:
                    return uploadValue;
            }
        }

        /// <summary>
        /// Null becomes an empty string so it can serve as a key; other strings are kept without
        /// trimming or case folding.
        /// </summary>
        public static string GetKeyString(this string uploadValue)
        {
            return uploadValue == null ? "" : uploadValue;
        }

        public static string GetKeyString(this DateTime uploadValue)
        {
            return uploadValue.ToDateTimeString();
        }

        /// <summary>
        /// Each nullable overload maps a missing value to an empty string and otherwise uses the
        /// same formatter as its non-nullable type, so 5L and (long?)5 both give "5".
        /// </summary>
        public static string GetKeyString(this DateTime? uploadValue)
        {
            return uploadValue.HasValue ? uploadValue.Value.ToDateTimeString() : "";
        }

        public static string GetKeyString(this long uploadValue)
        {
            return uploadValue.ToNumberString();
        }

        public static string GetKeyString(this long? uploadValue)
        {
            return uploadValue.HasValue ? uploadValue.Value.ToNumberString() : "";
        }

        public static string GetKeyString(this decimal uploadValue)
        {
            return uploadValue.ToDecimalString();
        }

        public static string GetKeyString(this decimal? uploadValue)
        {
            return uploadValue.HasValue ? uploadValue.Value.ToDecimalString() : "";
        }

        public static string GetKeyString(this bool uploadValue)
        {
            return uploadValue.ToBoolString();
        }

        public static string GetKeyString(this bool? uploadValue)
        {
            return uploadValue.HasValue ? uploadValue.Value.ToBoolString() : "";
        }

        public static string GetKeyString(this Guid uploadValue)
        {
            return uploadValue.ToGuidString();
        }

        public static string GetKeyString(this Guid? uploadValue)
        {
            return uploadValue.HasValue ? uploadValue.Value.ToGuidString() : "";
        }

        #endregion

        #region Data conversians to strings
        /// <summary>
        /// Uses the current culture's separator; for example, 2m gives "2.0", 0.50m gives "0.5" and
        /// -3.125m gives "-3.125".
        /// </summary>
        public static string ToDecimalString(this decimal num)
        {
            // At least one decimal, plus every significant decimal up to the full decimal scale.
            return num.ToString("0.0" + new string('#', 27));
        }

        public static string ToNumberString(this long num)
        {
            return num.ToString();
        }

        /// <summary>
        /// The K specifier writes Z for a Utc value, an offset such as +10:00 for a Local value and
        /// nothing for Unspecified, so one clock time yields different keys depending on its Kind.
        /// </summary>
        public static string ToDateTimeString(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-ddTHH:mm:ssK");
        }

        public static string ToBoolString(this bool val)
        {
            return val.ToString();
        }

        public static string ToGuidString(this Guid val)
        {
            return val.ToString();
        }
        #endregion

        #region Comparers

        /// <summary>
        /// A null value also counts as present against an empty list, since All is true there; a
        /// non-null string is matched by exact, case-sensitive equality without normalization.
        /// </summary>
        public static bool ExistsIn(this string propertyValue, IList<string> uniquePropertyList)
        {
            return propertyValue == null
                ? uniquePropertyList.All(p => p == null) // only return true only there are no non-null attributes
                : uniquePropertyList.Contains(propertyValue);
        }

        /// <summary>
        /// Typed overloads first turn the value into its key string, so the list must hold keys in
        /// the same GetKeyString formats; for instance, 2.50m is looked up as "2.5".
        /// </summary>
        public static bool ExistsIn(this DateTime? propertyValue, IList<string> uniquePropertyList)
        {
            return propertyValue == null
                ? uniquePropertyList.All(p => p == null) // only return true only there are no non-null attributes
                : uniquePropertyList.Contains(propertyValue.Value.GetKeyString());
        }

        public static bool ExistsIn(this long? propertyValue, IList<string> uniquePropertyList)
        {
            return propertyValue == null
                ? uniquePropertyList.All(p => p == null) // only return true only there are no non-null attributes
                : uniquePropertyList.Contains(propertyValue.Value.GetKeyString());
        }

        public static bool ExistsIn(this decimal? propertyValue, IList<string> uniquePropertyList)
        {
            return propertyValue == null
                ? uniquePropertyList.All(p => p == null) // only return true only there are no non-null attributes
                : uniquePropertyList.Contains(propertyValue.Value.GetKeyString());
        }

        public static bool ExistsIn(this bool? propertyValue, IList<string> uniquePropertyList)
        {
            return propertyValue == null
                ? uniquePropertyList.All(p => p == null) // only return true only there are no non-null attributes
                : uniquePropertyList.Contains(propertyValue.Value.GetKeyString());
        }

        public static bool ExistsIn(this Guid? propertyValue, IList<string> uniquePropertyList)
        {
            return propertyValue == null
                ? uniquePropertyList.All(p => p == null) // only return true only there are no non-null attributes
                : uniquePropertyList.Contains(propertyValue.Value.GetKeyString());
        }
        #endregion
    }
}
