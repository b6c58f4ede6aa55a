/*
 * Turns a scanned GS1 element string into a dictionary of application identifiers and their
 * values. Parse walks the string with one index: it skips a three-character symbology prefix and
 * any group separators, asks FindAi for the identifier at the index, then cuts either a fixed
 * count of characters or, for variable fields, up to the next separator or the field's maximum.
 * FindAi scans the shared table _ais, which CreateAis builds once through Fixed and Variable and
 * sorts longest code first. Any FormatException along the way fails the whole parse at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvetor.Squid.Parsers.Gs1
{
    /// <summary>
    /// Splits a GS1 element string into its application identifiers. A fixed-length AI takes its
    /// set number of characters; a variable-length one (FNC1) runs to the group separator, its
    /// maximum length or the end. A leading symbology identifier ("]C1", "]d2", ...) or group
    /// separator is skipped.
    /// </summary>
    public static class Gs1BarcodeParser
    {
        /// <summary>
        /// The group separator (ASCII 29) that ends a variable-length field.
        /// </summary>
        public const char GroupSeparator = (char)29;

        /// <summary>
        /// Built once on first use of the class and only read after that; its order is the order
        /// FindAi tries codes in, so a longer code always wins over a shorter code that is a prefix
        /// of it.
        /// </summary>
        private static readonly Gs1AI[] _ais = CreateAis();

        /// <summary>
        /// The AIs and their values in barcode order. Data that is not a valid GS1 element string
        /// gives an empty dictionary, or throws a FormatException when throwException is true.
        /// </summary>
        public static Dictionary<Gs1AI, string> Parse(string barcode, bool throwException = false)
        {
            var result = new Dictionary<Gs1AI, string>();
            if (string.IsNullOrEmpty(barcode))
            {
                return result;
            }

            // Any string starting with ']' and at least three characters long loses its first
            // three, so after ']C1' parsing starts at index 3; a two-character ']C' keeps index 0
            // and then fails on the ']' itself.
            var index = barcode.StartsWith("]") && barcode.Length >= 3 ? 3 : 0;
            try
            {
                while (index < barcode.Length)
                {
                    // Separators are skipped wherever they stand, so a leading one, one after a
                    // fixed field, or two in a row all pass without error.
                    if (barcode[index] == GroupSeparator)
                    {
                        index++;
                        continue;
                    }

                    var ai = FindAi(barcode, index) ?? throw new FormatException($"No GS1 application identifier at position {index} of '{barcode}'");
                    // The index moves past the identifier before the data is measured, so both
                    // branches below measure from the first data character.
                    index += ai.LengthOfAI;
                    int length;
                    if (ai.FNC1)
                    {
                        // Searches only from the data start; with no separator ahead the field
                        // runs to the end of the string, capped at the maximum. Example: a
                        // 20-character maximum with 25 characters left and no separator takes 20,
                        // and the last 5 are read as the next identifier.
                        var separator = barcode.IndexOf(GroupSeparator, index);
                        length = Math.Min((separator < 0 ? barcode.Length : separator) - index, ai.LengthOfData);
                    }
                    else
                    {
                        length = ai.LengthOfData;
                    }

                    // Zero length means the identifier is followed at once by a separator or by
                    // the end of the string; running past the end means a fixed field was cut
                    // short, e.g. a 14-digit field with only 10 characters left.
                    if (length <= 0 || index + length > barcode.Length)
                    {
                        throw new FormatException($"Application identifier {ai.ScannedAICode} of '{barcode}' is missing its data");
                    }

                    var value = barcode.Substring(index, length);
                    // Only numeric fields are checked character by character; alphanumeric fields
                    // take whatever lies in the cut.
                    if (ai.DataDescription == Gs1DataType.Numeric && !value.All(char.IsDigit))
                    {
                        throw new FormatException($"Application identifier {ai.ScannedAICode} of '{barcode}' needs digits, not '{value}'");
                    }

                    result.Add(ai, value);
                    index += length;
                }
            }
            catch (FormatException)
            {
                // Only FormatException is caught here, so any other exception always reaches the
                // caller whatever throwException says.
                if (throwException)
                {
                    throw;
                }

                // A fresh empty dictionary is returned, so identifiers parsed before the failing
                // one are dropped rather than returned in part.
                return new Dictionary<Gs1AI, string>();
            }

            return result;
        }

        /// <summary>
        /// The AI at the index, longest code first; a code ending in "d" takes any last digit.
        /// </summary>
        private static Gs1AI FindAi(string barcode, int index)
        {
            // Entries are tried in _ais order and the first match returns, so among codes of equal
            // length the earlier table entry wins.
            foreach (var ai in _ais)
            {
                // Codes longer than what is left of the string are skipped rather than cut, so
                // near the end only shorter codes can match.
                if (index + ai.LengthOfAI > barcode.Length)
                {
                    continue;
                }

                var scanned = barcode.Substring(index, ai.LengthOfAI);
                // A code ending in 'd' is a pattern: all but its last character must match and the
                // scanned last character must be a digit, so '310d' accepts '3103'. Any other code
                // must match exactly.
                var matches = ai.AI.EndsWith("d")
                    ? scanned.StartsWith(ai.AI.Substring(0, ai.LengthOfAI - 1)) && char.IsDigit(scanned[ai.LengthOfAI - 1])
                    : scanned == ai.AI;
                if (matches)
                {
                    // The result is a new Gs1AI made from the table entry and the scanned
                    // characters, not the shared entry itself.
                    return new Gs1AI(ai, scanned);
                }
            }

            return null;
        }

        private static Gs1AI[] CreateAis()
        {
            var n = Gs1DataType.Numeric;
            var x = Gs1DataType.Alphanumeric;
            var ais = new List<Gs1AI>
            {
                Fixed(Gs1AICode.SerialShippingContainerCode, "SSCC", n, 18),
                Fixed(Gs1AICode.GTIN, "GTIN", n, 14),
                Fixed(Gs1AICode.Logistic_GTIN, "CONTENT", n, 14),
                Variable(Gs1AICode.Batch_Lot_Number, "BATCH/LOT", x, 20),
                Fixed(Gs1AICode.ProductionDate_YYMMDD, "PROD DATE", n, 6),
                Fixed(Gs1AICode.DueDate_YYMMDD, "DUE DATE", n, 6),
                Fixed(Gs1AICode.PackingDate_YYMMDD, "PACK DATE", n, 6),
                Fixed(Gs1AICode.BestBeforeDate_YYMMDD, "BEST BEFORE", n, 6),
                Fixed(Gs1AICode.SellByDate_YYMMDD, "SELL BY", n, 6),
                Fixed(Gs1AICode.ExpiryDate_YYMMDD, "EXPIRY", n, 6),
                Fixed(Gs1AICode.ProductModel, "VARIANT", n, 2),
                Variable(Gs1AICode.SerialNumber, "SERIAL", x, 20),
                Variable(Gs1AICode.ConsumeProductVariant, "CPV", x, 20),
                Variable(Gs1AICode.LotNumber, "LOT", x, 19),
                Variable(Gs1AICode.PruductIdentificationOfProducer, "ADDITIONAL ID", x, 30),
                Variable(Gs1AICode.CustomerPartsNumber, "CUST. PART NO.", x, 30),
                Variable(Gs1AICode.SerialNumberOfAIntegratedModule, "SECONDARY SERIAL", x, 30),
                Variable(Gs1AICode.ReferenceToTheBasisUnit, "REF. TO SOURCE", x, 30),
                Variable(Gs1AICode.GlobalIdentifierSerialisedForTrade, "GIST", x, 30),
                Variable(Gs1AICode.ItemCount_Trade, "VAR. COUNT", n, 8),
                Variable(Gs1AICode.ItemCount_Logistics, "COUNT", n, 8),
                Variable(Gs1AICode.AmountDue_LocalCurrency, "AMOUNT", n, 15),
                Variable(Gs1AICode.AmountDue_IsoCurrency, "AMOUNT ISO", n, 18),
                Variable(Gs1AICode.AmountDue_LocalCurrency_Trade, "PRICE", n, 15),
                Variable(Gs1AICode.AmountDue_IsoCurrency_Trade, "PRICE ISO", n, 18),
                Fixed(Gs1AICode.PercentageDiscount, "PRCNT OFF", n, 4),
                Fixed(Gs1AICode.AmountDue_PerUnit_LocalCurrency, "PRICE/UoM", n, 6),
                Variable(Gs1AICode.CustomPONumber, "ORDER NUMBER", x, 30),
                Variable(Gs1AICode.ShippingNumber_GINC, "GINC", x, 30),
                Fixed(Gs1AICode.DeliveryNumber_GSIN, "GSIN", n, 17),
                Variable(Gs1AICode.RoutingCode, "ROUTE", x, 30),
                Fixed(Gs1AICode.DeliverToGLN, "SHIP TO LOC", n, 13),
                Fixed(Gs1AICode.InvoiceToGLN, "BILL TO", n, 13),
                Fixed(Gs1AICode.PurchasedFromGLN, "PURCHASE FROM", n, 13),
                Fixed(Gs1AICode.ForwardToGLN, "SHIP FOR LOC", n, 13),
                Fixed(Gs1AICode.GLN, "LOC No", n, 13),
                Fixed(Gs1AICode.InvoiceIssuerGLN, "PAY TO", n, 13),
                Variable(Gs1AICode.ZipCodeOfRecipient_withoutCountryCode, "SHIP TO POST", x, 20),
                Variable(Gs1AICode.ZipCodeOfRecipient_withCountryCode, "SHIP TO POST ISO", x, 12),
                Fixed(Gs1AICode.CountryOfOrigin, "ORIGIN", n, 3),
                Fixed(Gs1AICode.Nato_Stock_Number, "NSN", n, 13),
                Fixed(Gs1AICode.RoleProducts, "DIMENSIONS", n, 14),
                Variable(Gs1AICode.SerialNumberForMobilePhones, "CMT No", x, 20),
                Variable(Gs1AICode.GlobalReturnableAssetIdentifier, "GRAI", x, 30),
                Variable(Gs1AICode.GlobalIndividualAssetIdentifier, "GIAI", x, 30),
                Fixed(Gs1AICode.SalesPricePerUnit, "PRICE PER UNIT", n, 6),
                Fixed(Gs1AICode.IdentificationOfAProductComponent, "ITIP", n, 18),
                Variable(Gs1AICode.IBAN, "IBAN", x, 34),
                Variable(Gs1AICode.DataAndTimeOfManufacturing, "PROD TIME", n, 12),
                Fixed(Gs1AICode.GlobalServiceRelationNumber, "GSRN", n, 18),
                Variable(Gs1AICode.PaySlipReferenceNumber, "REF No", x, 25),
                Fixed(Gs1AICode.CouponExtendedCode_NSC_offerCcode, "COUPON NSC+OFFER", n, 6),
                Fixed(Gs1AICode.CouponExtendedCode_NSC_offerCcode_EndOfOfferCode, "COUPON NSC+OFFER+END", n, 10),
                Fixed(Gs1AICode.CouponExtendedCode_NSC, "COUPON NSC", n, 2),
                Variable(Gs1AICode.InformationForBilateralCoordinatedApplications, "INTERNAL", x, 30),
            };

            // The measures (310d to 369d) are six digits each.
            foreach (var field in typeof(Gs1AICode).GetFields().Where(f => ((string)f.GetValue(null)).EndsWith("d") && ((string)f.GetValue(null)).StartsWith("3") && string.CompareOrdinal((string)f.GetValue(null), "390") < 0))
            {
                // Every public field of Gs1AICode is read here as a static string, so a field of
                // another kind would make the class fail on first use. The filter keeps values
                // that start with '3', end in 'd' and sort ordinally below '390': '369d' is kept,
                // while '390d' is not, as it begins with '390' and is longer. The field name
                // becomes the description.
                ais.Add(Fixed((string)field.GetValue(null), field.Name, n, 6));
            }

            foreach (var code in new[] { Gs1AICode.CompanySpecific91, Gs1AICode.CompanySpecific92, Gs1AICode.CompanySpecific93, Gs1AICode.CompanySpecific94, Gs1AICode.CompanySpecific95, Gs1AICode.CompanySpecific96, Gs1AICode.CompanySpecific97, Gs1AICode.CompanySpecific98, Gs1AICode.CompanySpecific99 })
            {
                // The nine company-specific codes share one shape: alphanumeric, up to 90
                // characters, ending at a separator.
                ais.Add(Variable(code, "INTERNAL", x, 90));
            }

            // The sort is stable, so codes of equal length keep the order of the list above, with
            // the measures and company codes after the hand-written entries.
            return ais.OrderByDescending(ai => ai.LengthOfAI).ToArray();
        }

        private static Gs1AI Fixed(string ai, string description, Gs1DataType type, int length)
        {
            // LengthOfAI is the length of the code string itself, so a pattern such as '310d'
            // counts as four characters.
            return new Gs1AI(ai, description, ai.Length, type, length, false);
        }

        private static Gs1AI Variable(string ai, string description, Gs1DataType type, int maxLength)
        {
            // Same as Fixed but flagged FNC1, so Parse treats the length as a maximum and looks
            // for a separator.
            return new Gs1AI(ai, description, ai.Length, type, maxLength, true);
        }
    }
}
