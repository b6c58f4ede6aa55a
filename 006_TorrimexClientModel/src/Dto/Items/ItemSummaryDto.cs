/*
 * Carries a flattened view of an item, with its SKU, place, department, parent, tag, person and
 * cost, as EntityDtoBase plus plain properties. Both constructors apply the same defaults:
 * Standard SKU type, quantity 1 and multiplier 1. The copy constructor then overwrites them
 * through reflection. Many properties carry WebTableProperty and CustomisableProperty attributes,
 * read elsewhere by their consumers. TagNumber is normalised to upper case whenever it is set.
 */
using System;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Internal;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    /// <summary>
    /// A summary version of ItemDetailDto for use when viewing a list of many items
    /// rather than loading ItemDetailDto for each one
    /// </summary>
    public class ItemSummaryDto : EntityDtoBase
    {

        public ItemSummaryDto()
        {
            Setdefaults();
        }
        private void Setdefaults()
        {
            SkuType = SkuType.Standard;
            Quantity = 1.0M;
            Multiplier = 1.0M;
        }
        /// <summary>
        /// Defaults are applied before the null check, so passing null yields the same state as the
        /// parameterless constructor. Only properties declared on this class are copied here,
        /// because GetTypeInfo().DeclaredProperties excludes inherited ones. Those inherited
        /// properties are passed to base(dto) instead.
        /// </summary>
        public ItemSummaryDto(ItemSummaryDto dto) : base(dto)
        {
            Setdefaults();
            if (dto == null)
                return;

            var baseType = typeof(ItemSummaryDto);

            var items = baseType.GetTypeInfo().DeclaredProperties;
            foreach (var pi in items)
                if (pi.CanWrite && pi.CanRead)
                {
                    var value = pi.GetValue(dto);
                    pi.SetValue(this, value);
                }
        }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string Name { get; set; }

        [CustomisableProperty]
        public double? Latitude { get; set; }

        [CustomisableProperty]
        public double? Longitude { get; set; }

        [WebTableProperty("ItemSummaryList")]
        public DateTimeOffset? DateLastMoved { get; set; }

        public DateTimeOffset? DateFirstReceived { get; set; }


        public DateTimeOffset? LastSoldAt { get; set; }

        public DateTimeOffset? LastStocktakeOn { get; set; }

        public Guid SkuId { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string SkuName { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuType SkuType { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string SkuNumber { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string SkuBarcodeNumber { get; set; }

        public int? SkuInnerQuantity { get; set; }

        public decimal? UpperBound { get; set; }

        public decimal? LowerBound { get; set; }

        public Guid PlaceId { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string PlaceName { get; set; }

        public int PlaceLeftBower { get; set; }

        public int PlaceRightBower { get; set; }

        public Guid? AssignedPlaceId { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string AssignedPlaceName { get; set; }

        public Guid? DepartmentId { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string DepartmentName { get; set; }

        public Guid? ParentItemId { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string ParentItemName { get; set; }

        public Guid? TagId { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string TagNumber
        {
            get { return _tagNumber; }
            // ToUpper uses the current culture; null stays null. Because the copy constructor goes
            // through this setter, copied tag numbers are upper-cased too.
            set { _tagNumber = value?.ToUpper(); }
        }
        private string _tagNumber;

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }

        public Guid? PersonId { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string PersonName { get; set; }

        public string Thumbnail { get; set; }

        public string MediaFriendlyName { get; set; }
        
        [WebTableProperty("ItemSummaryList")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ItemStateType? State { get; set; }

        public decimal Quantity { get; set; }

        public decimal? Multiplier { get; set; }

        /// <summary>
        /// A null Multiplier counts as 1. For example, Quantity 3 with Multiplier null gives 3, and
        /// with Multiplier 2.5 gives 7.5.
        /// </summary>
        public decimal CalculatedQuantity => Quantity * Multiplier.GetValueOrDefault(1.0M);

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public string AssetNumber { get; set; }

        [WebTableProperty("ItemSummaryList")]
        [CustomisableProperty]
        public decimal? UnitCost { get; set; }

        public bool IsSkuLevelCost { get; set; }
    }
}
