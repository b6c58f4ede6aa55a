using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Data;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.Wpf.WpfHelpers
{
    /// <summary>
    /// Reads a stored Custom Format string as a short readable summary. Each <c>{n}</c>
    /// placeholder becomes the describable part it names in square brackets, e.g.
    /// <c>GTIN: [gtin], Expiry: [use_by date]</c>.
    /// Literal text and placeholders that name no part are shown as written. A template
    /// written by hand shows as such; anything that can't be read at all shows that it
    /// can't be summarised.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class CustomFormatSummaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string, null or blank values give an empty cell.
            if (!(value is string stored) || string.IsNullOrWhiteSpace(stored))
            {
                return string.Empty;
            }

            // Parsing and Describe both run inside this try, so any failure gives a fixed message
            // instead of an error in the binding.
            try
            {
                var definition = stored.ToCustomFormatDefinition();
                if (definition.IsAdvanced)
                {
                    return "Written by hand - open to view";
                }

                // Nothing parsed - nothing worth showing
                if (string.IsNullOrEmpty(definition.LiteralPattern) && !definition.Parts.Any())
                {
                    return string.Empty;
                }

                return Describe(definition);
            }
            catch (Exception)
            {
                return "Cannot be summarised - open to view";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("The Custom Format cell is read-only; edit it through the builder.");
        }

        /// <summary>
        /// Walks the template, swapping each <c>{n}</c> for that part's describable form and
        /// leaving every other character as written.
        /// </summary>
        private static string Describe(CustomFormatDefinition definition)
        {
            // Matches {n} and {n,...}, where n picks the part and anything after the comma is
            // dropped, so {0,-10} shows as part 0. All other text passes through unchanged.
            return Regex.Replace(definition.LiteralPattern ?? string.Empty, @"\{(\d+)(,[^}]*)?\}",
                match =>
                {
                    // A digit run too large for int throws here. The catch in Convert turns that
                    // into the cannot-be-summarised text.
                    var index = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    // An index with no matching part stays as written; with three parts, {5} shows
                    // as "{5}".
                    if (index < 0 || index >= definition.Parts.Count)
                    {
                        return match.Value;
                    }
                    return "[" + Describe(definition.Parts[index]) + "]";
                });
        }

        /// <summary>
        /// How one part shows: static text as entered, a selected field with its
        /// transforms (or just the field when there are none).
        /// </summary>
        private static string Describe(CustomFormatPart part)
        {
            if (part.Source == CustomFormatPartSource.Static)
            {
                return string.IsNullOrEmpty(part.ConstantValue) ? "empty text" : part.ConstantValue;
            }

            var selector = string.IsNullOrEmpty(part.Selector) ? "no field" : part.Selector;
            if (part.Transforms == null || !part.Transforms.Any())
            {
                return selector;
            }

            // Transforms that are null or have no Kind are skipped. A field use_by with one Date
            // transform shows as "use_by date".
            var transforms = string.Join(", ", part.Transforms
                .Where(t => t?.Kind != null)
                .Select(t => t.Kind.Name.ToLowerInvariant()));
            // If every transform was skipped, only the field shows.
            return string.IsNullOrEmpty(transforms) ? selector : selector + " " + transforms;
        }
    }
}
