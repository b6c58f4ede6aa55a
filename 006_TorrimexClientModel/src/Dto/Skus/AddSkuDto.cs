/*
 * Builds the payload for creating a SKU, optionally from an item template whose extended
 * properties become one entry each, either empty or filled with a random value. Every constructor
 * calls Setdefaults first, so the type, encoding and lifecycle set there are overridden by
 * anything assigned afterwards. The full constructor copies its arguments and fills missing
 * identifiers, bounds, inner quantity and cost with random values. It uses GetRandomItemReference,
 * while its inline company prefix fallback produces the same seven-digit form as
 * GetRandomCompanyPrefix.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class AddSkuDto
    {
        public string Name { get; set; }
        public string SkuNumber { get; set; }
        public string BarcodeNumber { get; set; }
        public string ExternalRef { get; set; }
        public string Description { get; set; }
        public string CompanyPrefix { get; set; }
        public string ItemReference { get; set; }
        public string Indicator { get; set; }
        public string CustomPrefix { get; set; }
        public Guid ItemTemplateId { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuEncodingType SkuEncodingType { get; set; }

        public int? InnerQuantity { get; set; }
        public decimal? UpperBound { get; set; }
        public decimal? LowerBound { get; set; }

        public bool AutoCreate { get; set; }

        public bool? IsSkuLevelCost { get; set; }
        public decimal? UnitCost { get; set; }
        public string ItemCode { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuType SkuType { get; set; }
        /// <summary>
        /// Nests another AddSkuDto; the full constructor uses its presence to decide whether
        /// InnerQuantity gets a random fallback.
        /// </summary>
        public AddSkuDto InnerSku { get; set; }

        public IList<WriteSkuExtendedPropertyDto> SkuExtendedPropertyList { get; set; }

        // Merchandise Enrichment
        public Guid? DefaultLabelTemplateId { get; set; }

        public Guid? MerchandiseDepartmentId { get; set; }
        public string MerchandiseDepartmentExternalRef { get; set; }
        public string MerchandiseDepartmentName { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryExternalRef { get; set; }
        public string CategoryName { get; set; }
        public Guid? BrandId { get; set; }
        public string BrandExternalRef { get; set; }
        public string BrandName { get; set; }
        public Guid? ProductFamilyId { get; set; }
        public string ProductFamilyExternalRef { get; set; }
        public string ProductFamilyName { get; set; }
        public Guid? StyleId { get; set; }
        public string StyleExternalRef { get; set; }
        public string StyleName { get; set; }
        public Guid? SeasonId { get; set; }
        public string SeasonExternalRef { get; set; }
        public string SeasonName { get; set; }
        public Guid? PrimarySupplierId { get; set; }
        public string PrimarySupplierExternalRef { get; set; }
        public string PrimarySupplierName { get; set; }
        public Guid? SizeId { get; set; }
        public string SizeExternalRef { get; set; }
        public string SizeName { get; set; }
        public Guid? ColourId { get; set; }
        public string ColourExternalRef { get; set; }
        public string ColourName { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Gender? Gender { get; set; }

        // Merchandise Enrichment - Lifecycle
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuLifecycleState? LifecycleState { get; set; }

        // Merchandise Enrichment - Allocation Overrides
        public decimal? RetailPrice { get; set; }
        public decimal? SalePrice { get; set; }
        public decimal? MemberPrice { get; set; }

        /// <summary>
        /// Starts with an empty extended property list rather than null, so callers can add entries
        /// straight away.
        /// </summary>
        public AddSkuDto()
        {
            Setdefaults();
            SkuExtendedPropertyList = new List<WriteSkuExtendedPropertyDto>();
        }

        /// <summary>
        /// Copies the template id and adds one entry per template extended property. Each value is
        /// empty unless populateRandomExtPropValues asks TorrimexHelpers for one. A null template
        /// throws when its Id is read.
        /// </summary>
        public AddSkuDto(TemplateDetailDto template, bool populateRandomExtPropValues = false)
        {
            Setdefaults();
            ItemTemplateId = template.Id;

            SkuExtendedPropertyList = new List<WriteSkuExtendedPropertyDto>();

            foreach (var extProp in template.TemplateExtendedPropertyList)
            {
                var skuExt = new WriteSkuExtendedPropertyDto { ExtendedPropertyId = extProp.ExtendedPropertyId };

                skuExt.Value = populateRandomExtPropValues ? TorrimexHelpers.GetRandomExtPropValue(extProp.ExtendedPropertyDataType.Value, extProp.EpOptions) : string.Empty;

                SkuExtendedPropertyList.Add(skuExt);
            }
        }

        /// <summary>
        /// Returns five digits: the number is left-padded to six characters, then the five before
        /// its last digit are kept. For 123456789 that is "45678"; 42 pads to "000042" and gives
        /// "00004".
        /// </summary>
        public static string GetRandomItemReference()
        {
            // Seeding from a fresh Guid's hash gives each call its own seed, independent of when
            // it runs.
            var randGen = new Random(Guid.NewGuid().GetHashCode());
            var str = randGen.Next().ToString().PadLeft(6, '0');
            str = str.Substring(str.Length - 6, 5);
            return str;
        }

        /// <summary>
        /// Returns the first seven characters of the number after right-padding with zeros: 1234
        /// becomes "1234000", and 123456789 becomes "1234567".
        /// </summary>
        public static string GetRandomCompanyPrefix()
        {
            var randGen = new Random(Guid.NewGuid().GetHashCode());
            var str = randGen.Next().ToString().PadRight(7, '0');
            str = str.Substring(0, 7);
            return str;
        }

        /// <summary>
        /// Assigns every argument, substituting random values where one is missing, then builds the
        /// extended property entries the same way the template constructor does.
        /// </summary>
        public AddSkuDto(TemplateDetailDto template, string name, string description, string skuNumber, string barcode, SkuType skuType = SkuType.Standard, SkuEncodingType encodingType = SkuEncodingType.None, 
            string companyPrefix = null, string itemReference = null,
            string customPrefix = null, int? innerQty = null, decimal? upperBound = null, decimal? lowerBound = null,
            bool? isSkuLevelCost = null, decimal? unitCost = null, string itemCode = null, bool autoCreate = false,
            AddSkuDto innerSku = null, bool populateRandomExtPropValues = false, string indicator = null)
        {
            // Scales the random bounds: a draw from 0 to 99 divided by 100 gives a fraction from
            // 0.00 to 0.99.
            const int percentageMaxValue = 100;
            Setdefaults();

            var randGen = new Random(Guid.NewGuid().GetHashCode());

            Name = name;
            Description = description;
            SkuNumber = skuNumber;
            BarcodeNumber = barcode;
            SkuType = skuType;
            SkuEncodingType = encodingType;
            // Keeps the given prefix if it is non-empty or if an encoding is chosen, so with an
            // encoding it can stay null. Only with encoding None and no prefix are seven digits
            // generated.
            CompanyPrefix = !string.IsNullOrEmpty(companyPrefix) || SkuEncodingType != SkuEncodingType.None ? companyPrefix : randGen.Next().ToString().PadRight(7, '0').Substring(0, 7);
            // The fallbacks of five random digits for the item reference and "0" for the indicator
            // apply only when the argument is empty and the encoding is None. Otherwise the
            // argument is kept, even if null.
            ItemReference = string.IsNullOrEmpty(itemReference) && SkuEncodingType == SkuEncodingType.None ? GetRandomItemReference() : itemReference;
            Indicator = string.IsNullOrEmpty(indicator) && SkuEncodingType == SkuEncodingType.None ? "0" : indicator;
            // A random custom prefix is generated only for the CustomPrefix encoding when none is
            // given.
            CustomPrefix = !string.IsNullOrEmpty(customPrefix) || SkuEncodingType != SkuEncodingType.CustomPrefix ? customPrefix : randGen.Next().ToString().PadRight(7, '0').Substring(0, 7);
            // With an inner SKU, a missing or non-positive quantity becomes a random value from 2
            // to 49, since Next excludes its upper limit. Without an inner SKU, innerQty passes
            // through unchanged.
            InnerQuantity = innerSku != null && (!innerQty.HasValue || (innerQty <= 0)) ? randGen.Next(2, 50) : innerQty;
            // Only VariablePercent and VariableQuantity SKUs get a random upper bound when none is
            // given; every other type keeps the argument.
            UpperBound = SkuType == SkuType.VariablePercent || SkuType == SkuType.VariableQuantity ? !upperBound.HasValue ? (decimal)randGen.Next(0, percentageMaxValue) / 100 : upperBound : upperBound;
            // The random lower bound is drawn below the UpperBound set just above. For 0.37,
            // Next(0, 37) yields 0 to 36, so 0.00 to 0.36; an upper bound of 0 gives 0.
            LowerBound = SkuType == SkuType.VariablePercent || SkuType == SkuType.VariableQuantity ? !lowerBound.HasValue ? (decimal)randGen.Next(0, (int)(UpperBound * percentageMaxValue)) / 100 : lowerBound : lowerBound;
            IsSkuLevelCost = isSkuLevelCost;
            // A missing unit cost becomes 10 to 9999 tenths, so 1.0 to 999.9, whatever
            // IsSkuLevelCost is.
            UnitCost = !unitCost.HasValue ? (decimal)randGen.Next(10, 10000) / 10 : unitCost;
            ItemCode = itemCode;
            AutoCreate = autoCreate;
            InnerSku = innerSku;
            ItemTemplateId = template.Id;

            SkuExtendedPropertyList = new List<WriteSkuExtendedPropertyDto>();

            foreach (var extProp in template.TemplateExtendedPropertyList)
            {
                var skuExt = new WriteSkuExtendedPropertyDto { ExtendedPropertyId = extProp.ExtendedPropertyId };

                skuExt.Value = populateRandomExtPropValues ? TorrimexHelpers.GetRandomExtPropValue(extProp.ExtendedPropertyDataType.Value, extProp.EpOptions) : string.Empty;

                SkuExtendedPropertyList.Add(skuExt);
            }
        }

        /// <summary>
        /// Runs before any other assignment in each constructor, so these values are only defaults.
        /// </summary>
        private void Setdefaults()
        {
            SkuType = SkuType.Standard;
            SkuEncodingType = SkuEncodingType.None;
            LifecycleState = SkuLifecycleState.Active;
        }
    }
}
