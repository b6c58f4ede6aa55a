/*
 * Builds a PrintPipeline with no server and previews a four-part custom format from a dictionary
 * of field values.
 */
using Autofac;
using Torrimex.Print.PrinterApi.Contract;
using System.Collections.Generic;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// The custom format preview: a label field composed from other fields through conversion
    /// expressions.
    /// </summary>
    public class CustomFormatTests
    {
        [Fact]
        public void PreviewComposesFieldsThroughTheirConversions()
        {
            var preview = new PrintPipeline().Container.Resolve<ICustomFormatPreviewService>();
            var json = "{\"FormatString\":\"{0}-{1}-{2}-{3}\",\"FormatValues\":["
                + "{\"Selector\":\"Batch\",\"ConversionString\":\"Batch.Substring(0,3)\"},"
                + "{\"Selector\":\"Colour\",\"ConversionString\":\"iif(Colour.Length > 9, Colour.Substring(0,9), Colour).ToUpper()\"},"
                + "{\"Selector\":null,\"ConversionString\":\"X\"},"
                + "{\"Selector\":\"Made\",\"ConversionString\":\"(DynamicLinqExtensions.DateOnly(Made))\"}]}";

            var result = preview.PreviewJson(json, null, new Dictionary<string, string> { ["Batch"] = "ABC123", ["Colour"] = "Red", ["Made"] = "2024-03-05T10:00:00" });

            // Tracing the conversions: "ABC123" gives "ABC". "Red" is 3 characters, no more than
            // 9, so it is kept and uppercased to "RED". A null selector gives the literal "X". The
            // date gives "05/03/2024".
            Assert.Equal("ABC-RED-X-05/03/2024", result.Typical.Output);
        }
    }
}
