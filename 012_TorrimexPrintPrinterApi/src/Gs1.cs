using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.PrinterApi
{
    /// <summary>
    /// GS1 barcode helpers over Melvetor.Squid's Gs1BarcodeParser.
    /// </summary>
    public static class Gs1
    {
        /// <summary>
        /// The symbology identifier a scanner puts before a GS1-128 (EAN-128) barcode.
        /// </summary>
        public const string EAN128StartCode = "]C1";

        /// <summary>
        /// The AIs and their values in barcode order; empty when the data is not GS1 (or throws a
        /// FormatException when throwException is true).
        /// </summary>
        public static Dictionary<AII, string> Parse(string barcode, bool throwException = false)
        {
            return Gs1BarcodeParser.Parse(barcode, throwException).ToDictionary(p => new AII(p.Key), p => p.Value);
        }

        /// <summary>
        /// Value conversions of AI data.
        /// </summary>
        public static class AI
        {
            /// <summary>
            /// A GS1 date (YYMMDD). Day 00 means the last day of the month; the century is the one
            /// that puts the year within 49 years back and 50 years ahead of today.
            /// </summary>
            public static DateTime ToDateTime(string value)
            {
                if (value == null || value.Length != 6 || !value.All(char.IsDigit))
                {
                    throw new FormatException($"'{value}' is not a GS1 date (YYMMDD)");
                }

                var yy = int.Parse(value.Substring(0, 2), CultureInfo.InvariantCulture);
                var month = int.Parse(value.Substring(2, 2), CultureInfo.InvariantCulture);
                var day = int.Parse(value.Substring(4, 2), CultureInfo.InvariantCulture);
                var thisYear = DateTime.Today.Year;
                var year = thisYear - thisYear % 100 + yy;
                if (year - thisYear > 50)
                {
                    year -= 100;
                }
                else if (year - thisYear < -49)
                {
                    year += 100;
                }

                return new DateTime(year, month, day == 0 ? DateTime.DaysInMonth(year, month) : day);
            }
        }
    }
}
