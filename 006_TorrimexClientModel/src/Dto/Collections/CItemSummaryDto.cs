/*
 * Summarises an item for collection data, built by reflection from an ItemSummaryDto or from
 * another CItemSummaryDto, or refreshed in place from one. Both constructors pass the source to
 * the base constructor, copy each readable source property into the same-named writable property
 * declared here, and mark the result Added. UpdateFromSummary copies all declared read/write
 * properties and then hands the base fields to UpdateEntityDtoBase. Because copying goes through
 * the setters, TagNumber arrives upper-cased.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CItemSummaryDto : EntityDtoBase
    {
        public CItemSummaryDto() { }

        public CItemSummaryDto(ItemSummaryDto dto) : base(dto)
        {
            // A null source returns before any copying, so the declared properties keep their
            // defaults and DbState is not set here.
            if (dto == null)
                return;
            var sourceType = typeof(ItemSummaryDto);
            // DeclaredProperties holds only properties declared on ItemSummaryDto itself;
            // inherited ones are not copied by this loop.
            var sourceProperties = sourceType.GetTypeInfo().DeclaredProperties;

            var thisType = typeof(CItemSummaryDto);
            var thisProperties = thisType.GetTypeInfo().DeclaredProperties;

            foreach (var property in sourceProperties)
            {
                // Matching is by exact, case-sensitive name; the value is assigned as-is, so a
                // matching name with an unassignable type makes SetValue throw.
                var thisProperty = thisProperties.FirstOrDefault(b => b.Name == property.Name);
                if (thisProperty != null && thisProperty.CanWrite && property.CanRead)
                {
                    var newVal = property.GetValue(dto);
                    thisProperty.SetValue(this, newVal);
                }
            }
            // The copy is marked Added whatever the source's state.
            DbState = TrackingState.Added;
        }

        /// <summary>
        /// Copies another CItemSummaryDto; source and target are the same type, so every declared
        /// read/write property matches by name and its value is assigned as-is.
        /// </summary>
        public CItemSummaryDto(CItemSummaryDto dto) : base(dto)
        {
            if (dto == null)
                return;
            var sourceType = typeof(CItemSummaryDto);
            var sourceProperties = sourceType.GetTypeInfo().DeclaredProperties;

            var thisType = typeof(CItemSummaryDto);
            var thisProperties = thisType.GetTypeInfo().DeclaredProperties;

            foreach (var property in sourceProperties)
            {
                var thisProperty = thisProperties.FirstOrDefault(b => b.Name == property.Name);
                if (thisProperty != null && thisProperty.CanWrite && property.CanRead)
                {
                    var newVal = property.GetValue(dto);
                    thisProperty.SetValue(this, newVal);
                }
            }
            DbState = TrackingState.Added;
        }

        /// <summary>
        /// Overwrites every declared read/write property with the other summary's value, nulls
        /// included, then updates the base fields with updateVersion passed through; a null
        /// argument leaves this object untouched.
        /// </summary>
        public void UpdateFromSummary(CItemSummaryDto dto, bool updateVersion = true)
        {
            if (dto == null)
                return;
            var ourType = typeof(CItemSummaryDto);
            var ourProperties = ourType.GetTypeInfo().DeclaredProperties;

            foreach (var property in ourProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var propValue = property.GetValue(dto);
                    property.SetValue(this, propValue);
                }
            }

            //update base
            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public DateTimeOffset? DateLastMoved { get; set; }
        public Guid SkuId { get; set; }
        public string SkuName { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuType SkuType { get; set; }
        public string SkuNumber { get; set; }
        public decimal? UpperBound { get; set; }
        public decimal? LowerBound { get; set; }
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public Guid? TagId { get; set; }
        /// <summary>
        /// The setter upper-cases with the current culture, for example "ab12" is stored as "AB12",
        /// and a null stays null.
        /// </summary>
        public string TagNumber
        {
            get
            {
                return _tagNumber;
            }

            set
            {
                _tagNumber = value?.ToUpper();
            }
        }
        private string _tagNumber;
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }
        public Guid? PersonId { get; set; }
        public string PersonName { get; set; }
        public string PersonGivenName { get; set; }
        public string PersonSurame { get; set; }
        public string PersonEmail { get; set; }
        public int PlaceLeftBower { get; set; }
        public int PlaceRightBower { get; set; }
        public string Thumbnail { get; set; }
        public string MediaFriendlyName { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ItemStateType? State { get; set; }
        public decimal Quantity { get; set; }
        public decimal? Multiplier { get; set; }
        public string AssetNumber { get; set; }
        public decimal? UnitCost { get; set; }
        public bool IsSkuLevelCost { get; set; }

    }
}
