/*
 * Collects GS1 Application Identifier prefixes as string constants, so code that splits or labels
 * a scanned GS1 element string can name an identifier instead of repeating its digits. The struct
 * holds no instance data; every member is a const reached through the type name. C# copies const
 * values into each referencing assembly at compile time, so a changed value only reaches callers
 * after they are rebuilt.
 */
namespace Melvetor.Squid.Parsers.Gs1
{
    public struct Gs1AICode
    {
        /// <summary>
        /// Identifiers here are two, three or four characters long, and no value in the list is the
        /// start of another. Trying two characters, then three, then four, and stopping at the
        /// first match therefore picks one code without ambiguity.
        /// </summary>
        public const string SerialShippingContainerCode = "00";
        /// <summary>
        /// In the GS1 standard the data after 01 is a fixed 14-digit GTIN, while 10 and 21 are
        /// followed by variable-length text that ends at a group separator or at the end of the
        /// string.
        /// </summary>
        public const string GTIN = "01";
        public const string Logistic_GTIN = "02";
        public const string Batch_Lot_Number = "10";
        /// <summary>
        /// Codes whose names end in YYMMDD carry six digits in year, month, day order, and the
        /// two-digit year leaves the century to the reader.
        /// </summary>
        public const string ProductionDate_YYMMDD = "11";
        public const string DueDate_YYMMDD = "12";
        public const string PackingDate_YYMMDD = "13";
        public const string BestBeforeDate_YYMMDD = "15";
        public const string SellByDate_YYMMDD = "16";
        public const string ExpiryDate_YYMMDD = "17";
        public const string ProductModel = "20";
        public const string SerialNumber = "21";
        public const string ConsumeProductVariant = "22";
        public const string LotNumber = "23";
        public const string PruductIdentificationOfProducer = "240";
        public const string CustomerPartsNumber = "241";
        public const string SerialNumberOfAIntegratedModule = "250";
        public const string ReferenceToTheBasisUnit = "251";
        public const string GlobalIdentifierSerialisedForTrade = "252";
        public const string ItemCount_Trade = "30";
        /// <summary>
        /// In the standard the fourth digit of these measure codes sets the number of implied
        /// decimal places: AI 3102 with data 001250 is 12.50 kg, and 3103 with the same data is
        /// 1.250 kg. These constants hold the letter d in that position, so they never equal a
        /// scanned four-digit identifier. A match has to compare the first three characters and
        /// read the fourth as the decimal count.
        /// </summary>
        public const string NetWeight_Kilogram_Trade = "310d";
        public const string Length_Meter_Trade = "311d";
        public const string Width_Meter_Trade = "312d";
        public const string Height_Meter_Trade = "313d";
        public const string Surface_SquareMeter_Trade = "314d";
        public const string NetVolume_Liters_Trade = "315d";
        public const string NetVolume_CubicMeters_Trade = "316d";
        public const string NetWeight_Pounds_Trade = "320d";
        public const string Length_Inches_Trade = "321d";
        public const string Length_Feet_Trade = "322d";
        public const string Length_Yards_Trade = "323d";
        public const string Width_Inches_Trade = "324d";
        public const string Width_Feet_Trade = "325d";
        public const string Width_Yards_Trade = "326d";
        public const string Heigth_Inches_Trade = "327d";
        public const string Height_Feet_Trade = "328d";
        public const string Height_Yards_Trade = "329d";
        public const string GrossWeight_Kilogram_Logitics = "330d";
        public const string Length_Meter_Logistics = "331d";
        public const string Width_Meter_Logistics = "332d";
        public const string Height_Meter_Logistics = "333d";
        public const string Surface_SquareMeter_Logistics = "334d";
        public const string GrossVolume_Liters_Logistics = "335d";
        public const string GrossVolume_CubicMeters_Logistics = "336d";
        public const string KilogramPerSquareMeter_Logistics = "337d";
        public const string GrossWeight_Pounds_Logistics = "340d";
        public const string Length_Inches_Logistics = "341d";
        public const string Length_Feet_Logistics = "342d";
        public const string Length_Yards_Logistics = "343d";
        public const string Width_Inches_Logistics = "344d";
        public const string Width_Feed_Logistics = "345d";
        public const string Width_Yards_Logistics = "346d";
        public const string Heigth_Inches_Logistics = "347d";
        public const string Heigth_Feed_Logistics = "348d";
        public const string Heigth_Yards_Logistics = "349d";
        public const string Surface_SquareInches_Trade = "350d";
        public const string Surface_SquareFeet_Trade = "351d";
        public const string Surface_SquareYards_Trade = "352d";
        public const string Surface_SquareInches_Logistics = "353d";
        public const string Surface_SquareFeet_Logistics = "354d";
        public const string Surface_SquareYards_Logistics = "355d";
        public const string NetWeight_TroyOunces = "356d";
        public const string NetVolume_Ounces = "357d";
        public const string NetVolume_Quarts = "360d";
        public const string NetVolume_Gallon = "361d";
        public const string GrossVolume_Quarts = "362d";
        public const string GrossVolume_Gallon = "363d";
        public const string NetVolume_CubicInches = "364d";
        public const string NetVolume_CubicFeet = "365d";
        public const string NetVolume_CubicYards = "366d";
        public const string GrossVolume_CubicInches = "367d";
        public const string GrossVolume_CubicFeet = "368d";
        public const string GrossVolume_CubicYards = "369d";
        /// <summary>
        /// Unlike the measure codes above, 30 and 37 are plain two-character identifiers, followed
        /// by a count with no decimal digit in the identifier.
        /// </summary>
        public const string ItemCount_Logistics = "37";
        /// <summary>
        /// The 39x amount codes use the same trailing position for implied decimals. For 391d and
        /// 393d the data starts with a three-digit ISO 4217 currency code before the amount.
        /// </summary>
        public const string AmountDue_LocalCurrency = "390d";
        public const string AmountDue_IsoCurrency = "391d";
        public const string AmountDue_LocalCurrency_Trade = "392d";
        public const string AmountDue_IsoCurrency_Trade = "393d";
        public const string PercentageDiscount = "394d";
        public const string AmountDue_PerUnit_LocalCurrency = "395d";
        /// <summary>
        /// Each 41x code is followed by a fixed 13-digit Global Location Number.
        /// </summary>
        public const string CustomPONumber = "400";
        public const string ShippingNumber_GINC = "401";
        public const string DeliveryNumber_GSIN = "402";
        public const string RoutingCode = "403";
        public const string DeliverToGLN = "410";
        public const string InvoiceToGLN = "411";
        public const string PurchasedFromGLN = "412";
        public const string ForwardToGLN = "413";
        public const string GLN = "414";
        public const string InvoiceIssuerGLN = "415";
        public const string ZipCodeOfRecipient_withoutCountryCode = "420";
        public const string ZipCodeOfRecipient_withCountryCode = "421";
        public const string CountryOfOrigin = "422";
        /// <summary>
        /// From here on every identifier is four digits and, unlike the d codes, can be compared
        /// with a scanned identifier as written.
        /// </summary>
        public const string Nato_Stock_Number = "7001";
        public const string RoleProducts = "8001";
        public const string SerialNumberForMobilePhones = "8002";
        public const string GlobalReturnableAssetIdentifier = "8003";
        public const string GlobalIndividualAssetIdentifier = "8004";
        public const string SalesPricePerUnit = "8005";
        public const string IdentificationOfAProductComponent = "8006";
        public const string IBAN = "8007";
        public const string DataAndTimeOfManufacturing = "8008";
        public const string GlobalServiceRelationNumber = "8018";
        public const string PaySlipReferenceNumber = "8020";
        public const string CouponExtendedCode_NSC_offerCcode = "8100";
        public const string CouponExtendedCode_NSC_offerCcode_EndOfOfferCode = "8101";
        public const string CouponExtendedCode_NSC = "8102";
        /// <summary>
        /// For codes 90 to 99 the standard leaves the content to trading partners or to a single
        /// company, so no fixed format can be assumed for their data.
        /// </summary>
        public const string InformationForBilateralCoordinatedApplications = "90";
        public const string CompanySpecific91 = "91";
        public const string CompanySpecific92 = "92";
        public const string CompanySpecific93 = "93";
        public const string CompanySpecific94 = "94";
        public const string CompanySpecific95 = "95";
        public const string CompanySpecific96 = "96";
        public const string CompanySpecific97 = "97";
        public const string CompanySpecific98 = "98";
        public const string CompanySpecific99 = "99";
    }
}
