/*
 * Read models for inventories, their items, their validation records and the results of inventory
 * operations. Two classes build themselves from other DTOs. InventoryItemDto copies named fields
 * by hand from an item summary or from another inventory item, while ItemSummaryReasonDto copies
 * by reflection. The reason-carrying types add a reason id and a description on top, and the enum
 * properties go through TolerantStringEnumConverter.
 */
using System;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Snapshots;
using Torrimex.Client.Model.Enums;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Inventory
{
    /// <summary>
    /// An inventory as read back by id; the background watcher keeps the latest one it received.
    /// </summary>
    public class InventoryDetailDto : InventorySummaryDto
    {
    }

    public class SourceInventoryDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The fully qualified type fixes which InventoryType is meant, because both
        /// Torrimex.Client.Model.Enums and Navigator.SharedKernel.Enums are imported in this file.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Navigator.SharedKernel.Enums.InventoryType InventoryType { get; set; }
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
    }

    public class InventoryValidationRecordDto
    {
        public Guid Id { get; set; }
        public Guid InventoryId { get; set; }
        public Guid? SkuId { get; set; }

        public string SkuName { get; set; }
        public string SkuNumber { get; set; }
        public string BarcodeNumber { get; set; }
        public string ItemCode { get; set; }
        // def value, no null for now
        public int ExpectedQty { get; set; }
        // def value, no null for now
        public int ScannedQty { get; set; }
        // def value, no null for now
        public double Variance { get; set; }
        /// <summary>
        /// Nullable, so a record can carry no validity verdict at all, unlike the three numeric
        /// fields above it, which always hold a value.
        /// </summary>
        public bool? IsValid { get; set; }
        public decimal? UnitCostAtCount { get; set; }
        public Guid? ReasonId { get; set; }
        public string ReasonName { get; set; }
        public bool IsValidationGated { get; set; }
    }

    public class InventoryItemDto
    {
        public InventoryItemDto() { }

        /// <summary>
        /// Copies 13 of the 14 properties. SkuExternalRef is not on the list and stays null. A null
        /// summary gives an item with every property at its default.
        /// </summary>
        public InventoryItemDto(ItemSummaryDto summaryDto)
        {
            if (summaryDto == null)
                return;

            Id = summaryDto.Id;
            Name = summaryDto.Name;
            State = summaryDto.State;
            SkuId = summaryDto.SkuId;
            SkuName = summaryDto.SkuName;
            SkuNumber = summaryDto.SkuNumber;
            SkuBarcodeNumber = summaryDto.SkuBarcodeNumber;
            TagNumber = summaryDto.TagNumber;
            Thumbnail = summaryDto.Thumbnail;
            MediaFriendlyName = summaryDto.MediaFriendlyName;
            PlaceId = summaryDto.PlaceId;
            PlaceName = summaryDto.PlaceName;
            AssetNumber = summaryDto.AssetNumber;
        }

        /// <summary>
        /// Copy constructor that also takes SkuExternalRef, so all 14 properties carry over. Values
        /// are assigned directly, so both objects refer to the same strings.
        /// </summary>
        public InventoryItemDto(InventoryItemDto summaryDto)
        {
            if (summaryDto == null)
                return;

            Id = summaryDto.Id;
            Name = summaryDto.Name;
            State = summaryDto.State;
            SkuId = summaryDto.SkuId;
            SkuName = summaryDto.SkuName;
            SkuNumber = summaryDto.SkuNumber;
            SkuBarcodeNumber = summaryDto.SkuBarcodeNumber;
            TagNumber = summaryDto.TagNumber;
            Thumbnail = summaryDto.Thumbnail;
            MediaFriendlyName = summaryDto.MediaFriendlyName;
            PlaceId = summaryDto.PlaceId;
            PlaceName = summaryDto.PlaceName;
            AssetNumber = summaryDto.AssetNumber;
            SkuExternalRef = summaryDto.SkuExternalRef;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Qualified to the Torrimex enum, which keeps it apart from any ItemStateType in the
        /// imported Navigator namespace.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Torrimex.Client.Model.Enums.ItemStateType? State { get; set; }

        public Guid SkuId { get; set; }
        public string SkuName { get; set; }
        public string SkuNumber { get; set; }
        public string SkuBarcodeNumber { get; set; }

        public string TagNumber { get; set; }
        public string Thumbnail { get; set; }
        public string MediaFriendlyName { get; set; }

        public Guid? PlaceId { get; set; }
        public string PlaceName { get; set; }

        public string AssetNumber { get; set; }

        public string SkuExternalRef { get; set; }
    }

    public class InventoryItemWithReasonDto : InventoryItemDto
    {
        public InventoryItemWithReasonDto() { }

        public InventoryItemWithReasonDto(ItemSummaryDto summaryDto)
            : base(summaryDto) { }

        /// <summary>
        /// The base constructor copies only the 14 InventoryItemDto properties. Passing another
        /// InventoryItemWithReasonDto therefore drops its ReasonId and ReasonDescription.
        /// </summary>
        public InventoryItemWithReasonDto(InventoryItemDto summaryDto)
            : base(summaryDto) { }

        public Guid? ReasonId { get; set; }
        public string ReasonDescription { get; set; }
        /// <summary>
        /// Alias with no storage of its own: reading or writing it goes to ReasonDescription. A
        /// payload that carries both names keeps whichever one is assigned last.
        /// </summary>
        [Obsolete("Maintained for backwards compatibility, use ReasonDescription")]
        public string ReasonName
        {
            get => ReasonDescription;
            set => ReasonDescription = value;
        }
    }

    public class InventoryOperationResultDto
    {
        public Guid? BackgroundTaskId { get; set; }

        public InventoryDetailDto InventoryDto { get; set; }

        public System.Collections.Generic.IList<ItemNotificationDto> Notifications { get; set; }
    }

    public class ItemSummaryReasonDto : ItemSummaryDto
    {
        /// <summary>
        /// This is the only constructor, so every instance starts from an existing summary. A null
        /// summary leaves all properties at their defaults.
        /// </summary>
        public ItemSummaryReasonDto(ItemSummaryDto summaryDto)
        {
            if (summaryDto == null)
                return;

            // Only properties declared directly on ItemSummaryDto are copied, and they are copied
            // by reference. Anything ItemSummaryDto inherits keeps its default here, and ReasonId
            // and ReasonDescription are left unset.
            var dtoProperties = typeof(ItemSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var property in dtoProperties)
            {
                if (!property.CanWrite || !property.CanRead)
                {
                    continue;
                }
                var propertyValue = property.GetValue(summaryDto);
                property.SetValue(this, propertyValue);
            }
        }

        public Guid? ReasonId { get; set; }
        public string ReasonDescription { get; set; }
        /// <summary>
        /// Same alias as on InventoryItemWithReasonDto: one stored value under two names.
        /// </summary>
        [Obsolete("Maintained for backwards compatibility, use ReasonDescription")]
        public string ReasonName
        {
            get => ReasonDescription;
            set => ReasonDescription = value;
        }
    }
}
