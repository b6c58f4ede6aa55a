/*
 * Runs one GTIN-14 through the Gs1EpcEncoder library and prints each result. It shows the type the
 * library reports for the GTIN and the check digit of its first 13 digits, then splits the GTIN
 * into company prefix and item reference. Those parts and the leading indicator digit build an
 * SGTIN-96, and a URI builds a GRAI-96; each tag is turned into hex and read back from it.
 */
using System;
using System.Threading.Tasks;
using Gs1EpcEncoder.Barcode;
using Gs1EpcEncoder.Contract;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Grai;
using Gs1EpcEncoder.RFID.Sgtin;

namespace Examples
{
    /// <summary>
    /// Gs1EpcEncoder: a GTIN checked and split, then an SGTIN-96 and a GRAI-96 encoded to hex and
    /// decoded back.
    /// </summary>
    public static class EncoderExample
    {
        public static Task RunAsync()
        {
            const string gtin = "80614141123458";
            Console.WriteLine($"GTIN {gtin}: {Gtin.GetBarcodeType(gtin)}, check digit of its first 13 digits {Gs1Barcode.CalculateCheckDigit(gtin.Substring(0, 13))}");
            Gtin.GetGtinComponents(gtin, out var companyPrefix, out var itemReference);
            Console.WriteLine($"  indicator {gtin[0]}, company prefix {companyPrefix}, item reference {itemReference}");
            // The same digits with the last one changed from 8 to 9. By the GS1 mod-10 rule
            // (weights 3,1,3… from the right, sum 102 for the first 13 digits), the check digit is
            // 8, so this GTIN does not check.
            Console.WriteLine($"GTIN 80614141123459: {Gtin.GetBarcodeType("80614141123459")}");

            var sgtinHex = new Sgtin96Tag(SgtinFilter.POS, companyPrefix, gtin.Substring(0, 1), itemReference, "6789").ToHex();
            var sgtin = Sgtin96Tag.FromHex(sgtinHex);
            Console.WriteLine($"SGTIN-96 {sgtinHex} -> {sgtin.ToUri()}, serial {sgtin.Serial}, GTIN-14 {sgtin.GetBarcode(GtinType.GTIN_14)}");

            var graiHex = Grai96Tag.FromUri("urn:epc:tag:grai-96:3.0614141.12345.400").ToHex();
            var grai = Grai96Tag.FromHex(graiHex);
            Console.WriteLine($"GRAI-96  {graiHex} -> {grai.ToUri()}, asset type {grai.AssetType}, serial {grai.Serial}, barcode {grai.GetBarcode()}");
            return Task.CompletedTask;
        }
    }
}
