/*
 * Checks GTIN handling: the GS1 check digit, building a GTIN-14 from company prefix, item
 * reference, type and indicator, and splitting a GTIN into company prefix and item reference with
 * a prefix-length map read from the bundled prefix file, including restricted, unknown and
 * wrong-check-digit cases.
 */
using System.Collections.Generic;
using Gs1EpcEncoder.Barcode;
using Gs1EpcEncoder.Enum;
using Xunit;

namespace Gs1EpcEncoder.Tests
{
    public class GtinTests
    {
        [Fact]
        public void CheckDigit_AndCompanyPrefixSplit_FromShippedPrefixList()
        {
            // Mod-10 with weights 3 and 1 alternating from the right gives a weighted sum of 78,
            // and 10 minus its last digit 8 gives 2.
            Assert.Equal(2, Gs1Barcode.CalculateCheckDigit("061414112345"));
            Assert.Equal("80614141123458", Gtin.GetBarcode("0614141", "12345", GtinType.GTIN_14, "8"));

            Assert.True(Gtin.GetGtinComponents("0614141123452", out var companyPrefix, out var itemRef));
            Assert.Equal(("0614141", "12345"), (companyPrefix, itemRef));
        }

        [Fact]
        public void PrefixList_RestrictedUnknownAndInternalPrefixes()
        {
            var map = Gtin.ParseGcpFile();
            // The map gives each prefix's length in digits, which decides where the item reference
            // begins.
            Assert.Equal(7, map["0614141"]);
            Assert.Equal(6, map["200000"]);

            // A GTIN-14 drops its indicator before the lookup; UPC-A is zero-padded.
            Assert.True(Gtin.GetGtinComponents("80614141123458", out var cp, out _, map));
            Assert.Equal("0614141", cp);
            Assert.True(Gtin.GetGtinComponents("614141123452", out cp, out _, map));
            Assert.Equal("0614141", cp);

            Assert.True(Gtin.GetGtinComponents("0212345678909", map).WithRestrictedPrefix);
            Assert.False(Gtin.GetGtinComponents("1234567890128", out _, out _, map));
            Assert.False(Gtin.GetGtinComponents("0614141123453", out _, out _, map));
            Assert.Equal(GtinType.InvalidCheckDigit, Gtin.GetBarcodeType("0614141123453"));
            Assert.Equal(GtinType.GTIN_14, Gtin.GetBarcodeType("80614141123458"));
        }
    }
}
