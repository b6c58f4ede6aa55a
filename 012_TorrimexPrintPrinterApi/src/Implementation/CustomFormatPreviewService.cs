/*
 * Renders sample previews of a custom output pattern so it can be checked before printing. Each
 * preview is produced twice: once with typical sample values and once with the short value "ABC"
 * for every name. Render builds sample substring properties for every name the pattern might
 * reference and evaluates the whole pattern with GetFormatValue. It then re-evaluates each format
 * value alone to find which part failed. The per-part outcomes and the whole-pattern output
 * together decide the overall Failed, Empty or Value outcome and its failure message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Newtonsoft.Json;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class CustomFormatPreviewService : ICustomFormatPreviewService
    {
        private readonly ILogService _logService;

        public CustomFormatPreviewService(ILogService logService)
        {
            _logService = logService;
        }

        public CustomFormatPreviewPair Preview(
            CustomFormatDefinition definition,
            IEnumerable<string> availableSubstringNames = null,
            IDictionary<string, string> sampleOverrides = null)
        {
            // A missing definition yields Empty outcomes with no output, parts or sample values,
            // rather than an error.
            if (definition == null)
            {
                return EmptyPair();
            }

            // Advanced definitions are previewed from their stored JSON as-is. Other definitions
            // are serialized from their fields.
            var json = definition.IsAdvanced
                ? definition.OriginalJson
                : definition.ToCustomFormatJson();

            return PreviewJson(json, availableSubstringNames, sampleOverrides);
        }

        public CustomFormatPreviewPair PreviewJson(
            string customFormatJson,
            IEnumerable<string> availableSubstringNames = null,
            IDictionary<string, string> sampleOverrides = null)
        {
            return new CustomFormatPreviewPair
            {
                Typical = Render(customFormatJson, availableSubstringNames, sampleOverrides, useShortValues: false),
                Short = Render(customFormatJson, availableSubstringNames, sampleOverrides, useShortValues: true)
            };
        }

        private CustomFormatPreviewResult Render(
            string json,
            IEnumerable<string> availableSubstringNames,
            IDictionary<string, string> sampleOverrides,
            bool useShortValues)
        {
            var result = new CustomFormatPreviewResult();

            // Selectors the pattern actually uses are included, so names absent from
            // availableSubstringNames still get sample values.
            var referencedNames = SelectorsIn(json).ToList();
            // Names are normalized by AsSubstringName before Distinct. Two spellings that
            // normalize alike therefore collapse into one property.
            var names = (availableSubstringNames ?? Enumerable.Empty<string>())
                .Concat(CustomFormatSampleValues.SeededNames)
                .Concat(referencedNames)
                .Where(name => !string.IsNullOrEmpty(name))
                .Select(name => name.AsSubstringName())
                .Distinct()
                .ToList();

            var properties = new List<SubstringPropertyModel>();
            foreach (var name in names)
            {
                // The short preview ignores overrides on purpose so every name gets "ABC". This
                // exposes patterns that fail when values are shorter than expected.
                var value = SampleFor(name, useShortValues ? null : sampleOverrides, useShortValues);
                result.SampleValues[name] = value;
                properties.Add(new SubstringPropertyModel
                {
                    Name = name,
                    SubStringName = name,
                    Value = value,
                    SubstringPropertyType = SubstringPropertyTypeOptions.Core
                });
            }

            result.Output = properties.GetFormatValue(json, _logService);

            var index = 0;
            foreach (var part in FormatValuesIn(json))
            {
                // Each format value is wrapped in its own single-slot "{0}" pattern so its output
                // can be judged in isolation from the rest of the pattern.
                var fragmentJson = JsonConvert.SerializeObject(new LabelTemplatePropertyMappingCustomFormat
                {
                    FormatString = "{0}",
                    FormatValues = new List<LabelTemplatePropertyMappingCustomFormatValue> { part }
                });

                var fragmentOutput = properties.GetFormatValue(fragmentJson, _logService);
                // A conversion string is treated as a detectable expression only when a selector
                // is present. Parts with no selector are judged by their output alone.
                var expression = part.Selector == null ? (string)null : part.ConversionString;

                result.Parts.Add(new CustomFormatPartPreview
                {
                    Index = index++,
                    Source = part.Selector ?? part.ConversionString,
                    Output = fragmentOutput,
                    Outcome = Classify(fragmentOutput, expression),
                    FailureDetail = FailureDetail(fragmentOutput, expression)
                });
            }

            result.Outcome = OverallOutcome(result);
            // The first part-level message explains the failure. The generic message covers cases
            // where only the whole-pattern output was null.
            result.FailureDetail = result.Outcome == CustomFormatPreviewOutcome.Failed
                ? result.Parts.Select(p => p.FailureDetail).FirstOrDefault(d => d != null)
                  ?? "The output pattern could not be applied, so this field prints blank."
                : null;

            return result;
        }

        private static CustomFormatPreviewOutcome OverallOutcome(CustomFormatPreviewResult result)
        {
            if (result.Output == null)
            {
                return CustomFormatPreviewOutcome.Failed;
            }

            // A single failed part fails the whole result even when the combined output is
            // non-null.
            if (result.Parts.Any(p => p.Outcome == CustomFormatPreviewOutcome.Failed))
            {
                return CustomFormatPreviewOutcome.Failed;
            }

            return result.Output.Length == 0
                ? CustomFormatPreviewOutcome.Empty
                : CustomFormatPreviewOutcome.Value;
        }

        private static CustomFormatPreviewOutcome Classify(string output, string expression)
        {
            if (output == null)
            {
                return CustomFormatPreviewOutcome.Failed;
            }

            // If the expression text appears in the output, evaluation fell through and printed
            // the expression literally. For example, expression "X" with output "abcX" is Failed,
            // while output "" is Empty.
            if (!string.IsNullOrEmpty(expression) && output.Contains(expression))
            {
                return CustomFormatPreviewOutcome.Failed;
            }

            return output.Length == 0 ? CustomFormatPreviewOutcome.Empty : CustomFormatPreviewOutcome.Value;
        }

        private static string FailureDetail(string output, string expression)
        {
            if (output == null)
            {
                return "This part could not be evaluated, so the field prints blank.";
            }

            // These checks mirror Classify, so a part has a detail exactly when it is Failed.
            if (!string.IsNullOrEmpty(expression) && output.Contains(expression))
            {
                return "The value ran out, so the label would print the expression itself: " + expression;
            }

            return null;
        }

        private static string SampleFor(string name, IDictionary<string, string> overrides, bool useShortValues)
        {
            if (overrides != null && overrides.TryGetValue(name, out var typed))
            {
                return typed;
            }

            return useShortValues
                ? "ABC"
                : CustomFormatSampleValues.For(name);
        }

        /// <summary>
        /// Blank or unparsable JSON yields no parts rather than throwing. In that case there are no
        /// referenced selectors and no per-part results, and the outcome rests on the whole-pattern
        /// output alone.
        /// </summary>
        private static IEnumerable<LabelTemplatePropertyMappingCustomFormatValue> FormatValuesIn(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return Enumerable.Empty<LabelTemplatePropertyMappingCustomFormatValue>();
            }

            try
            {
                var parsed = JsonConvert.DeserializeObject<LabelTemplatePropertyMappingCustomFormat>(json);
                return parsed?.FormatValues ?? Enumerable.Empty<LabelTemplatePropertyMappingCustomFormatValue>();
            }
            catch (Exception)
            {
                return Enumerable.Empty<LabelTemplatePropertyMappingCustomFormatValue>();
            }
        }

        private static IEnumerable<string> SelectorsIn(string json)
        {
            return FormatValuesIn(json).Select(v => v.Selector).Where(s => s != null);
        }

        /// <summary>
        /// New result objects are created on every call, so callers may modify the returned pair
        /// without affecting later calls.
        /// </summary>
        private static CustomFormatPreviewPair EmptyPair() => new CustomFormatPreviewPair
        {
            Typical = new CustomFormatPreviewResult { Outcome = CustomFormatPreviewOutcome.Empty },
            Short = new CustomFormatPreviewResult { Outcome = CustomFormatPreviewOutcome.Empty }
        };
    }
}
