/*
 * Supplies string, number and date helpers that dynamic LINQ expression strings can call.
 * Splitting, trimming and regex helpers fall back to an empty string or to the input when nothing
 * matches. WordWrap produces the line list that WordWrapLine indexes into. Number, Round and Date
 * first parse with the invariant culture through the private TryParse helpers. When parsing fails
 * they return the input text unchanged, so a bad value passes through a template rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;
using System.Linq.Dynamic.Core.CustomTypeProviders;

namespace Torrimex.Common.Utilities
{
    /// <summary>
    /// The System.Linq.Dynamic.Core attribute exposes these static methods to the expression
    /// parser, so parsed expression strings can call them by name.
    /// </summary>
    [DynamicLinqType]
    public static class DynamicLinqExtensions
    {
        /// <summary>
        /// Array.IndexOf returns -1 when value2 is not in the array.
        /// </summary>
        public static int GetIndex(string[] value1, string value2)
        {
            int index = Array.IndexOf(value1, value2);
            return index;
        }

        /// <summary>
        /// An index past the last piece yields an empty string through GetAtIndex. For example,
        /// "a|b|c".SplitAndGrab('|', 1) gives "b" and index 5 gives "".
        /// </summary>
        public static string SplitAndGrab(this string str, char separator, int index)
        {
            var split = str.Split(separator);
            return GetAtIndex(split, index);
        }

        public static string Prune(this string value)
        {
            // Whitespace is trimmed before the quotes, so " \"x\" " becomes x, but spaces inside
            // the quotes are kept.
            return value.Trim().Trim('\"');
        }

        public static string Match(this string value, string regex, int matchingGroup)
        {
            var match = Regex.Match(value, regex);
            // Groups.Count > 1 means the pattern has at least one capture group; a failed match or
            // a pattern with no groups returns the input unchanged.
            if (match.Success && match.Groups.Count > 1)
                return match.Groups[matchingGroup].Value;
            return value;
        }

        public static string GetAtIndex(string[] value1, int index)
        {           
            // Only an index at or beyond Length is turned into the empty string.
            if (value1.Length > index)
            {
                var result = value1[index];
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Splits text into chunks that end just after the last break character found at or before
        /// lastWrap + maxLineLength, trimming whitespace off each chunk. Empty text yields a single
        /// empty string.
        /// </summary>
        public static List<string> WordWrap(this string text, int maxLineLength)
        {
            var list = new List<string>();

            int currentIndex;
            var lastWrap = 0;
            var whitespace = new[] { ' ', '\r', '\n', '\t' };
            do
            {
                // Trace for "hello world foo" with max 8: the search from index 8 finds the space
                // at 5, so the first chunk is "hello". The next search, from 14, finds the space
                // at 11, giving "world". Then 12 + 8 passes the length, so the tail "foo" is taken
                // whole.
                currentIndex = lastWrap + maxLineLength > text.Length ? text.Length :
                    (text.LastIndexOfAny(new[] { ' ', ',', '.', '?', '!', ':', ';', '-', '\n', '\r', '\t' },
                        Math.Min(text.Length - 1, lastWrap + maxLineLength)) + 1);
                // If no break character lies after lastWrap, the chunk is cut hard at
                // maxLineLength so the loop still moves forward.
                if (currentIndex <= lastWrap)
                    currentIndex = Math.Min(lastWrap + maxLineLength, text.Length);
                list.Add(text.Substring(lastWrap, currentIndex - lastWrap).Trim(whitespace));
                lastWrap = currentIndex;
            } while (currentIndex < text.Length);

            return list;
        }

        public static string WordWrapLine(this string text, int maxLineLength, int returnLine)
        {
            if (returnLine <= 0)
                return "";

            var textBlocks = text.WordWrap(maxLineLength);

            if (textBlocks.Count >= returnLine)
                return textBlocks[returnLine - 1];
            else
                return "";
        }

        public static T GetNullableValue<T>(this T? property, T defaultValue) where T : struct
        {
            if (!property.HasValue)
            {
                return defaultValue;
            }
            else
            {
                return property.Value;
            }
        }

        /// <summary>
        /// Null and empty count as equal to each other. Otherwise the comparison is ordinal and
        /// case-sensitive, and a null str1 against non-empty text is false.
        /// </summary>
        public static bool AreStringsEqual(string str1, string str2)
        {
            if (string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2))
                return true;

            if (str1 == null)
            {
                return false;
            }
            else
            {
                return str1.Equals(str2);
            }
        }

        /// <summary>
        /// int.TryParse without a culture argument uses the current culture and integer style, so
        /// "12.0" falls back to defaultValue.
        /// </summary>
        public static int TryIntParseOrDefault(this string value, int defaultValue)
        {
            var test = int.TryParse(value, out var result);
            if (test == false)
                return defaultValue;
            else
                return result;
        }

        public static string Number(string value, string format)
        {
            if (!TryParseNumber(value, out var number))
                return value;

            // A null format defaults to two decimals, so "1234.5" becomes "1234.50".
            return number.ToString(format ?? "0.00", CultureInfo.InvariantCulture);
        }

        public static string Round(string value, int places)
        {
            if (!TryParseNumber(value, out var number))
                return value;

            // Places are clamped to 0–28, the largest decimal scale. Rounding is away from zero,
            // so Round("2.345", 2) gives "2.35" and Round("-2.5", 0) gives "-3".
            var normalized = places < 0 ? 0 : places > 28 ? 28 : places;
            return Math.Round(number, normalized, MidpointRounding.AwayFromZero).ToString("F" + normalized, CultureInfo.InvariantCulture);
        }

        public static string Date(string value, string format)
        {
            if (!TryParseDate(value, out var date))
                return value;

            // The date has already been shifted to UTC, so input carrying a +02:00 offset is
            // printed two hours earlier than written.
            return date.ToString(format ?? "dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        public static string DateOnly(string value)
        {
            return Date(value, "dd/MM/yyyy");
        }

        public static string TimeOnly(string value)
        {
            return Date(value, "HH:mm:ss");
        }

        private static bool TryParseNumber(string value, out decimal parsed)
        {
            parsed = 0m;
            // NumberStyles.Any with the invariant culture accepts currency symbols, thousands
            // separators, exponents and parentheses. For example, "1,234.5" parses as 1234.5.
            return !string.IsNullOrWhiteSpace(value)
                && decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out parsed);
        }

        private static bool TryParseDate(string value, out DateTimeOffset parsed)
        {
            parsed = default;
            // AssumeUniversal treats text without an offset as UTC, and AdjustToUniversal converts
            // text with an offset to UTC.
            return !string.IsNullOrWhiteSpace(value)
                && DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out parsed);
        }
    }
}
