/*
 * Produces a preview pair from a custom format definition or from its JSON form; both overloads
 * take optional substring names and sample overrides, which default to null.
 */
using Torrimex.Print.PrinterApi.Model;
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface ICustomFormatPreviewService
    {
        CustomFormatPreviewPair Preview(
            CustomFormatDefinition definition,
            IEnumerable<string> availableSubstringNames = null,
            IDictionary<string, string> sampleOverrides = null);

        CustomFormatPreviewPair PreviewJson(
            string customFormatJson,
            IEnumerable<string> availableSubstringNames = null,
            IDictionary<string, string> sampleOverrides = null);
    }
}
