/*
 * Round-trip tests of the GRAI-96, GRAI-170 and SGTIN-96 EPC tags between tag URIs, hex and their
 * component fields. They also cover the derived barcodes and pure identity URIs. They check that
 * the partition follows the company prefix length, and that every 3-bit filter survives a round
 * trip. Bad hex, bad URIs and bad components must raise exceptions.
 */
using System;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Grai;
using Gs1EpcEncoder.RFID.Sgtin;
using Xunit;

namespace Gs1EpcEncoder.Tests
{
    /// <summary>
    /// Expected hex values were worked out bit by bit from the GS1 EPC Tag Data Standard
    /// (header, filter, partition, company prefix, second key field, serial).
    /// </summary>
    public class EpcTagTests
    {
        [Fact]
        public void Grai96_EncodesToStandardHex_AndDecodesBack()
        {
            const string uri = "urn:epc:tag:grai-96:3.0614141.12345.400";
            const string hex = "3374257BF40C0E4000000190";

            Assert.Equal(hex, Grai96Tag.FromUri(uri).ToHex());

            var tag = Grai96Tag.FromHex(hex);
            Assert.Equal(uri, tag.ToUri().ToString());
            // A 7-digit company prefix goes with a 5-digit asset type, which is partition 5.
            Assert.Equal(("0614141", "12345", "400", (byte)3, (byte)5), (tag.CompanyPrefix, tag.AssetType, tag.Serial, tag.Filter, tag.Partition));
            Assert.Equal("800300614141123452400", tag.GetBarcode());
            // The pure identity URI drops the filter and partition and keeps prefix, asset type
            // and serial.
            Assert.Equal("urn:epc:id:grai:0614141.12345.400", tag.ToGraiId().ToUri().ToString());
        }

        [Fact]
        public void Grai170_EncodesAlphanumericSerialToStandardHex_AndDecodesBack()
        {
            // The '/' in the serial appears escaped as %2F in the URI.
            const string uri = "urn:epc:tag:grai-170:3.0614141.12345.32a%2Fb";
            const string hex = "3774257BF40C0E59B2C2BF100000000000000000000";

            var tag = new Grai170Tag(GraiFilter.Reserved3, "0614141", "12345", "32a/b");
            Assert.Equal(hex, tag.ToHex());
            Assert.Equal(uri, tag.ToUri().ToString());

            var decoded = Grai170Tag.FromHex(hex);
            Assert.Equal(("0614141", "12345", "32a/b"), (decoded.CompanyPrefix, decoded.AssetType, decoded.Serial));
            Assert.Equal(hex, Grai170Tag.FromUri(uri).ToHex());
        }

        [Fact]
        public void Sgtin96_EncodesToStandardHex_AndDecodesToGtin()
        {
            const string uri = "urn:epc:tag:sgtin-96:3.0614141.812345.6789";
            const string hex = "3074257BF7194E4000001A85";

            Assert.Equal(hex, Sgtin96Tag.FromUri(uri).ToHex());

            var tag = Sgtin96Tag.FromHex(hex);
            Assert.Equal(uri, tag.ToUri().ToString());
            // The URI's second field, 812345, splits into indicator "8" and item reference
            // "12345".
            Assert.Equal(("0614141", "8", "12345", "6789"), (tag.CompanyPrefix, tag.Indicator, tag.ItemReference, tag.Serial));
            Assert.Equal("80614141123458", Contract.SgtinExtensions.GetBarcode(tag, GtinType.GTIN_14));

            // A point-of-sale item as the order processing builds it: filter 1, indicator 0.
            Assert.Equal("3034257BF40C0E4000001A85", new Sgtin96Tag(SgtinFilter.POS, "0614141", "0", "12345", "6789").ToHex());
        }

        /// <summary>
        /// The company prefix and the rest always total 12 digits, and partition = 12 − prefix
        /// length; for example a 7-digit prefix gives partition 5.
        /// </summary>
        [Theory]
        [InlineData("061414123456", "", 0)]
        [InlineData("06141412345", "6", 1)]
        [InlineData("0614141234", "56", 2)]
        [InlineData("061414123", "456", 3)]
        [InlineData("06141412", "3456", 4)]
        [InlineData("0614141", "23456", 5)]
        [InlineData("061414", "123456", 6)]
        public void PartitionFollowsCompanyPrefixLength_ForGraiAndSgtin(string companyPrefix, string rest, byte partition)
        {
            var grai = Grai96Tag.FromHex(new Grai96Tag(GraiFilter.AllOthers, companyPrefix, rest, "1").ToHex());
            Assert.Equal((partition, companyPrefix, rest), (grai.Partition, grai.CompanyPrefix, grai.AssetType));

            var sgtin = Sgtin96Tag.FromHex(new Sgtin96Tag(SgtinFilter.AllOthers, companyPrefix, "9", rest, "1").ToHex());
            // The SGTIN's partition is checked through the prefix length here, and read from the
            // hex on the next line.
            Assert.Equal(((byte)partition, companyPrefix, "9", rest), ((byte)(12 - sgtin.CompanyPrefix.Length), sgtin.CompanyPrefix, sgtin.Indicator, sgtin.ItemReference));
            // The second byte follows the 8-bit header; shifting right 2 and masking 3 bits takes
            // the partition, which sits under the 3 filter bits.
            Assert.Equal(partition, (Convert.ToByte(sgtin.ToHex().Substring(2, 2), 16) >> 2) & 0x7);
        }

        [Fact]
        public void FilterValues_RoundTrip_AndOnlyThreeBitsAreAccepted()
        {
            // Every value that fits in the 3-bit filter field survives the round trip.
            for (var f = 0; f <= 7; f++)
            {
                Assert.Equal((byte)f, Grai96Tag.FromHex(Grai96Tag.FromUri($"urn:epc:tag:grai-96:{f}.0614141.12345.1").ToHex()).Filter);
                Assert.Equal((SgtinFilter)f, Sgtin96Tag.FromHex(new Sgtin96Tag((SgtinFilter)f, "0614141", "0", "12345", "1").ToHex()).Filter);
            }
            // A filter of 8 needs a fourth bit; it is rejected at ToHex, not when the URI is
            // parsed.
            Assert.Throws<ArgumentOutOfRangeException>(() => Grai96Tag.FromUri("urn:epc:tag:grai-96:8.0614141.12345.1").ToHex());
        }

        [Fact]
        public void InvalidInput_IsRejected()
        {
            // Hex: wrong header, wrong length, non-hex digit, partition 7, prefix value beyond its digits.
            Assert.Throws<FormatException>(() => Grai96Tag.FromHex("3074257BF7194E4000001A85"));
            // One hex digit short of 24.
            Assert.Throws<ArgumentException>(() => Grai96Tag.FromHex("3374257BF40C0E400000019"));
            Assert.Throws<ArgumentException>(() => Grai170Tag.FromHex("3774257BF40C0E59B2C2BF10000000000000000000000"));
            Assert.Throws<FormatException>(() => Sgtin96Tag.FromHex("3074257BF7194E4000001AXZ"));
            Assert.Throws<FormatException>(() => Sgtin96Tag.FromHex("307C257BF7194E4000001A85"));
            Assert.Throws<FormatException>(() => Sgtin96Tag.FromHex("3076625A0000004000000001"));

            // URIs: other scheme, id form, missing part, not an EPC URI.
            Assert.Throws<FormatException>(() => Grai96Tag.FromUri("urn:epc:tag:grai-170:3.0614141.12345.400"));
            Assert.Throws<FormatException>(() => Grai96Tag.FromUri("urn:epc:id:grai:0614141.12345.400"));
            Assert.Throws<FormatException>(() => Sgtin96Tag.FromUri("urn:epc:tag:sgtin-96:3.0614141.812345"));
            Assert.Throws<FormatException>(() => Sgtin96Tag.FromUri("sgtin-96:3.0614141.812345.6789"));

            // Components: key length, prefix length, serial range and form, serial characters.
            Assert.Throws<InvalidOperationException>(() => new Grai96Tag(GraiFilter.AllOthers, "0614141", "1234", "1"));
            Assert.Throws<FormatException>(() => new Grai96Tag(GraiFilter.AllOthers, "06141", "1234567", "1"));
            Assert.Throws<FormatException>(() => new Sgtin96Tag(SgtinFilter.POS, "0614141", "0", "1234", "1"));
            // 274877906944 is 2^38, one past the largest serial that fits; 2^38 − 1 round-trips on
            // the next line.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Grai96Tag(GraiFilter.AllOthers, "0614141", "12345", "274877906944").ToHex());
            Assert.Equal("274877906943", Grai96Tag.FromHex(new Grai96Tag(GraiFilter.AllOthers, "0614141", "12345", "274877906943").ToHex()).Serial);
            // A numeric serial with a leading zero is rejected.
            Assert.Throws<FormatException>(() => new Sgtin96Tag(SgtinFilter.POS, "0614141", "0", "12345", "0123").ToHex());
            Assert.Throws<FormatException>(() => new Sgtin96Tag(SgtinFilter.POS, "0614141", "0", "1234A", "1").ToHex());
            // 17 characters is one more than the 16 a GRAI-170 serial allows.
            Assert.Throws<ArgumentException>(() => new Grai170Tag(GraiFilter.AllOthers, "0614141", "12345", new string('A', 17)).ToHex());
            Assert.Throws<ArgumentException>(() => new Grai170Tag(GraiFilter.AllOthers, "0614141", "12345", "é").ToHex());
        }
    }
}
