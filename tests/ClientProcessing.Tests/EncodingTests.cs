using Melvetor.Squid.Hardware.Contract.Model;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Snapshots;
using Torrimex.Client.Processors.Encoding;
using Xunit;

namespace ClientProcessing.Tests
{
    public class EncodingTests
    {
        private static IRfidTag Tag(string tagNumber) => new SnapshotTagDto(tagNumber);

        /// <summary>
        /// A tag encoded from a SKU's prefix and reference reads back as the GTIN-14 the same
        /// prefix and reference make, the form the server gives SKUs; a 13-digit pair carries the
        /// indicator first, a 12-digit one takes indicator 0.
        /// </summary>
        [Theory]
        [InlineData("9312345", "000001", "09312345000012")]
        [InlineData("9312345", "12345", "09312345123452")]
        [InlineData("9312345", "512345", "59312345123457")]
        public void TagGtinMatchesSkuGtin(string prefix, string reference, string gtin)
        {
            var epc = new SgtinTagCoder(SgtinTagCoder.EPCEncoding.SGTIN96, SgtinTagCoder.MerchandiseType.PosItem, prefix, reference, 274877906943).EPC;

            Assert.Equal(gtin, SgtinTagCoder.ToGtin(SgtinTagCoder.MerchandiseType.PosItem, prefix, reference));
            Assert.Equal(gtin, Sgtin.GetGtin(Tag(epc)));
            Assert.Equal(TorrimexServer.ServerApi.Sgtin96(prefix, reference.PadLeft(13 - prefix.Length, '0'), 274877906943), epc);
        }

        [Fact]
        public void TagsOfOtherKindsHaveNoGtin()
        {
            Assert.Null(Sgtin.GetGtin(Tag("E28011606000020840A1B2C3")));
            Assert.Null(Sgtin.GetGtin(Tag("30340000")));
            Assert.Null(Sgtin.GetGtin(Tag("3034ZZ000000000000000000")));
            Assert.Null(Sgtin.GetGtin(Tag("301C00000000000000000000")));
            Assert.Null(Sgtin.GetGtin(Tag(null)));
            Assert.Null(SgtinTagCoder.ToGtin(SgtinTagCoder.MerchandiseType.PosItem, null, "000001"));
            Assert.Null(SgtinTagCoder.ToGtin(SgtinTagCoder.MerchandiseType.PosItem, "9312345", "1"));
            Assert.Throws<System.FormatException>(() => new SgtinTagCoder(SgtinTagCoder.EPCEncoding.SGTIN96, SgtinTagCoder.MerchandiseType.PosItem, "9312345", "1", 1));
        }

        /// <summary>
        /// A SKU matches a GTIN its prefix and reference make, or its barcode (any case); an
        /// empty GTIN matches nothing.
        /// </summary>
        [Fact]
        public void SkusMatchGtins()
        {
            var sku = new SkuSummaryDto { CompanyPrefix = "9312345", ItemReference = "000001", BarcodeNumber = "ABC123" };
            Assert.True(sku.MatchesGtin("09312345000012"));
            Assert.True(sku.MatchesGtin("abc123"));
            Assert.False(sku.MatchesGtin("09312345000029"));
            Assert.False(sku.MatchesGtin(""));
        }
    }
}
