using Torrimex.Print.PrinterApi.Implementation;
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
            var preview = new CustomFormatPreviewService(new PrintPipeline().Log);
            var json = "{\"FormatString\":\"{0}-{1}-{2}\",\"FormatValues\":["
                + "{\"Selector\":\"Batch\",\"ConversionString\":\"Batch.Substring(0,3)\"},"
                + "{\"Selector\":\"Colour\",\"ConversionString\":\"iif(Colour.Length > 9, Colour.Substring(0,9), Colour).ToUpper()\"},"
                + "{\"Selector\":null,\"ConversionString\":\"X\"}]}";

            var result = preview.PreviewJson(json, null, new Dictionary<string, string> { ["Batch"] = "ABC123", ["Colour"] = "Red" });

            Assert.Equal("ABC-RED-X", result.Typical.Output);
        }
    }
}
