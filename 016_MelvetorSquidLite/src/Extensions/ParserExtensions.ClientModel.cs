/*
 * Every overload trims the text and parses it in the invariant culture, so "1.5" means one and a
 * half whatever the machine's locale. The throwing overloads go through Trimmed, which turns null
 * or whitespace into a FormatException. The fallback overloads pass null on as null, TryParse
 * rejects it, and the fallback is returned.
 */
using System;
using System.Globalization;

namespace Melvetor.Squid.Lite.Extensions
{
    /// <summary>
    /// Reads numbers, flags, Guids and dates from text in the invariant culture. The overloads
    /// without a fallback throw FormatException on empty or unreadable text; those with one
    /// return it instead.
    /// </summary>
    public static partial class ParserExtensions
    {
        /// <summary>
        /// NumberStyles.Integer allows a sign but no thousands separator: " -42 " gives -42, while
        /// "1,000" throws FormatException.
        /// </summary>
        public static int ToInt(this string value) =>
            int.Parse(Trimmed(value), NumberStyles.Integer, CultureInfo.InvariantCulture);

        public static int ToInt(this string value, int fallback) =>
            int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : fallback;

        /// <summary>
        /// NumberStyles.Number accepts group separators: "1,234.50" gives 1234.50.
        /// </summary>
        public static decimal ToDecimal(this string value) =>
            decimal.Parse(Trimmed(value), NumberStyles.Number, CultureInfo.InvariantCulture);

        public static decimal ToDecimal(this string value, decimal fallback) =>
            decimal.TryParse(value?.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var result) ? result : fallback;

        /// <summary>
        /// Float also accepts exponents, so "2.5e3" gives 2500.
        /// </summary>
        public static double ToDouble(this string value) =>
            double.Parse(Trimmed(value), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);

        public static double ToDouble(this string value, double fallback) =>
            double.TryParse(value?.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result) ? result : fallback;

        /// <summary>
        /// Reads true/false, yes/no, y/n and 1/0, in any case.
        /// </summary>
        public static bool ToBool(this string value) =>
            TryBool(value, out var result) ? result : throw new FormatException($"'{value}' is not a true/false value.");

        public static bool ToBool(this string value, bool fallback) =>
            TryBool(value, out var result) ? result : fallback;

        /// <summary>
        /// Trimmed runs first, so empty text raises the same FormatException as the other throwing
        /// overloads.
        /// </summary>
        public static Guid ToGuid(this string value) => Guid.Parse(Trimmed(value));

        public static Guid ToGuid(this string value, Guid fallback) =>
            Guid.TryParse(value?.Trim(), out var result) ? result : fallback;

        public static DateTime ToDateTime(this string value) =>
            DateTime.Parse(Trimmed(value), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);

        public static DateTime ToDateTime(this string value, DateTime fallback) =>
            DateTime.TryParse(value?.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var result) ? result : fallback;

        /// <summary>
        /// A null would otherwise make Parse throw ArgumentNullException; this way callers only
        /// have to catch FormatException.
        /// </summary>
        private static string Trimmed(string value) =>
            string.IsNullOrWhiteSpace(value) ? throw new FormatException("The value is empty.") : value.Trim();

        private static bool TryBool(string value, out bool result)
        {
            // The text is trimmed and lowered before matching, so " YES" and "Y" both give true.
            // Null reaches the default branch through ?. and reports no match.
            switch (value?.Trim().ToLowerInvariant())
            {
                case "true":
                case "yes":
                case "y":
                case "1":
                    result = true;
                    return true;
                case "false":
                case "no":
                case "n":
                case "0":
                    result = false;
                    return true;
                default:
                    result = false;
                    return false;
            }
        }
    }
}
