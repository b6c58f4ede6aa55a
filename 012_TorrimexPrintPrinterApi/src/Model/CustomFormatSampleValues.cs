using System;
using System.Collections.Generic;
using Torrimex.Print.PrinterApi.Extensions;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    ///     The hardcoded sample values a format is evaluated against when there is no real tag to
    ///     take them from.
    /// </summary>
    public static class CustomFormatSampleValues
    {
        public const string TagNumber = "E280689400005001ABC12345";
        public const string Name = "Blue Widget Large";
        public const string SkuNumber = "SKU-0042";
        /// <summary>
        /// SalePrice, MemberPrice and UnitCost share this value, so every price previews the same
        /// number.
        /// </summary>
        public const string RetailPrice = "119.9500";
        /// <summary>
        /// FirstReceivedAt and LastSoldAt share this instant.
        /// </summary>
        public const string PriceEffectiveFrom = "2026-03-13T23:05:00z";

        /// <summary>
        /// Two spaces on each side: Trim gives "spaced" and TrimStart gives "spaced  ".
        /// </summary>
        public const string Padded = "  spaced  ";

        public const string TagCount = "5";
        public const string Fallback = "SAMPLE";
        /// <summary>
        /// Three characters, so guards that ask for more fail: Substring with Start 5 renders
        /// "Length &gt; 5", which is false for "ABC".
        /// </summary>
        public const string Short = "ABC";

        /// <summary>
        ///     One sample fits many sub-string names, because every price reads one number and every
        ///     date reads one instant.
        /// </summary>
        private static readonly Dictionary<string, string> Defaults =
            new Dictionary<string, string>(StringComparer.Ordinal)
            {
                { nameof(TagNumber), TagNumber },
                { nameof(Name), Name },
                { nameof(SkuNumber), SkuNumber },
                { nameof(RetailPrice), RetailPrice },
                { "SalePrice", RetailPrice },
                { "MemberPrice", RetailPrice },
                { "UnitCost", RetailPrice },
                { nameof(PriceEffectiveFrom), PriceEffectiveFrom },
                { "FirstReceivedAt", PriceEffectiveFrom },
                { "LastSoldAt", PriceEffectiveFrom }
            };

        /// <summary>
        /// Builds a new array on every read. It lists "Tag Count" both as given and in its
        /// sub-string form.
        /// </summary>
        public static IEnumerable<string> SeededNames => new[]
        {
            "Tag Count",
            PrintPropertyExtensions.AsSubstringName("Tag Count"),
            "Tag Number"
        };

        /// <summary>
        ///     The value to substitute for a sub-string name, or <see cref="Fallback" /> for an empty
        ///     or unknown name.
        /// </summary>
        public static string For(string subStringName)
        {
            // Null and empty names return before AsSubstringName is called.
            if (string.IsNullOrEmpty(subStringName))
            {
                return Fallback;
            }

            // Keys are ordinal, so the converted name must match exactly, case included. TagCount,
            // Padded and Short are not keys, so this method never returns them.
            return Defaults.TryGetValue(PrintPropertyExtensions.AsSubstringName(subStringName), out var value)
                ? value
                : Fallback;
        }
    }
}
