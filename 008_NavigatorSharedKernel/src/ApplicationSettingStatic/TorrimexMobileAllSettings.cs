/*
 * Declares nested setting sections: three retail sections for stocktake, orders and fast tagging,
 * plus TorrimexMobileSettings, which builds eight sections, some holding their own search
 * sections. Each setting is a Lockable that pairs a value with an IsLocked flag, and every class
 * implements ISetting. A property with an initializer starts with that value, unlocked. A property
 * without one starts as a null wrapper, so callers must check for null before reading Value.
 */
using System;

namespace Navigator.SharedKernel.ApplicationSettingStatic
{
    /// <summary>
    /// EnableSKUGroups has no initializer and stays null. The other eight settings start with
    /// values, for example beeping on NewTagsOnly and the MultipleScans mode.
    /// </summary>
    public class TorrimexMobileRetailStocktakeSettings : ISetting
    {
        public Lockable<bool> EnableSKUGroups { get; set; }

        public Lockable<bool> SubLocationsOnly { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> BlindStocktakes { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> NotifyWhenProcessingComplete { get; set; } = new Lockable<bool>(true);
        
        public Lockable<bool> SgtinTagsOnly { get; set; } = new Lockable<bool>(true);

        public Lockable<BeepOn> BeepConfiguration { get; set; } = new Lockable<BeepOn>(BeepOn.NewTagsOnly);

        public Lockable<StockTakeScanMode> StockTakeMode { get; set; } = new Lockable<StockTakeScanMode>(StockTakeScanMode.MultipleScans);

        /// <summary>
        /// Reader transmit power is a percent held in a double, starting at 100 high and 20 low,
        /// the same pair both order sections use. Nothing here keeps the value within 0 to 100 or
        /// keeps low below high.
        /// </summary>
        public Lockable<double> HighReaderTxPowerPercent { get; set; } = new Lockable<double>(100);

        public Lockable<double> LowReaderTxPowerPercent { get; set; } = new Lockable<double>(20);
    }

    /// <summary>
    /// Every bool flag in this section starts true except LocalValidation, which starts false.
    /// </summary>
    public class TorrimexMobileRetailOrderSettings : ISetting
    {
        
        public Lockable<bool> AutoDispatch { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> AutoReceive { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> AutoComplete { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> AutoEnableScanning { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> AutoSearchOrders { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> IncludeSubLocations { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ResolveUnknownSKUs { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ResolveUnknownItems { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> LocalValidation { get; set; } = new Lockable<bool>(false);

        public Lockable<bool> NotifyOnceComplete { get; set; } = new Lockable<bool>(true);

        /// <summary>
        /// The list switches differ per flow: outbound has only a whitelist, while inbound and
        /// transfer have both lists. Transfer also keeps a separate child-place-tag flag for each
        /// of its lists.
        /// </summary>
        public Lockable<bool> EnableWhitelistOutbound { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> IncludeChildPlaceTagsOutbound { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> EnableBlacklistInbound { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> EnableWhitelistInbound { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> IncludeChildPlaceTagsInbound { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> EnableBlacklistTransfer { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> EnableWhitelistTransfer { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> IncludeChildPlaceTagsBlacklistTransfer { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> IncludeChildPlaceTagsWhitelistTransfer { get; set; } = new Lockable<bool>(true);

        public Lockable<double> HighReaderTxPowerPercent { get; set; } = new Lockable<double>(100);

        public Lockable<double> LowReaderTxPowerPercent { get; set; } = new Lockable<double>(20);
        
        /// <summary>
        /// PowerLevel defaults per flow are High for inbound and transfer receive, and Low for
        /// outbound and transfer pick.
        /// </summary>
        public Lockable<PowerLevel> DefaultPowerInbound { get; set; } = new Lockable<PowerLevel>(PowerLevel.High);

        public Lockable<PowerLevel> DefaultPowerOutbound { get; set; } = new Lockable<PowerLevel>(PowerLevel.Low);

        public Lockable<PowerLevel> DefaultPowerTransferPick { get; set; } = new Lockable<PowerLevel>(PowerLevel.Low);

        public Lockable<PowerLevel> DefaultPowerTransferReceive { get; set; } = new Lockable<PowerLevel>(PowerLevel.High);
    }

    /// <summary>
    /// SKU and barcode search start on, while exact matching and adding stock when tagging start
    /// off.
    /// </summary>
    public class TorrimexMobileRetailFastTagSettings : ISetting
    {
        public Lockable<bool> SearchSkuNumber { get; set; } = new Lockable<bool>(true);
        public Lockable<bool> SearchBarcodeNumber { get; set; } = new Lockable<bool>(true);
        public Lockable<bool> ExactTextMatch { get; set; } = new Lockable<bool>(false);
        public Lockable<bool> AddToStockWhenTagging { get; set; } = new Lockable<bool>(false);
    }

    /// <summary>
    /// Each of the eight sections is created with its own defaults, so a new root has no null
    /// sections at this level. Some of those sections still hold null members of their own.
    /// </summary>
    public class TorrimexMobileSettings : ISetting
    {
        public TorrimexMobileApplicationSettings ApplicationSettings { get; set; } = new TorrimexMobileApplicationSettings();

        public TorrimexMobileCollectionSettings CollectionSettings { get; set; } = new TorrimexMobileCollectionSettings();

        public TorrimexMobileItemSettings ItemSettings { get; set; } = new TorrimexMobileItemSettings();

        public TorrimexMobileSkuSettings SkuSettings { get; set; } = new TorrimexMobileSkuSettings();

        public TorrimexMobilePlaceSettings PlaceSettings { get; set; } = new TorrimexMobilePlaceSettings();

        public TorrimexMobilePersonSettings PersonSettings { get; set; } = new TorrimexMobilePersonSettings();

        public TorrimexMobileInventorySettings InventorySettings { get; set; } = new TorrimexMobileInventorySettings();

        public TorrimexMobileOrderSettings OrderSettings { get; set; } = new TorrimexMobileOrderSettings();
    }

    /// <summary>
    /// Neither setting has an initializer, so a new section holds two null wrappers. Because
    /// DefaultPlaceId wraps a nullable Guid, even a present wrapper may carry no place.
    /// </summary>
    public class TorrimexMobileApplicationSettings : ISetting
    {
        /// <summary>
        /// This is the only property in these sections marked with LookupAttribute, here as a
        /// Places lookup.
        /// </summary>
        [LookupAttribute(LookupOption.Places)]
        public Lockable<Guid?> DefaultPlaceId { get; set; }

        public Lockable<bool> AutoLogin { get; set; }
    }

    /// <summary>
    /// The five Show flags start true, the three TriStateOption settings start at Never, and the
    /// search section is created up front.
    /// </summary>
    public class TorrimexMobileItemSettings : ISetting
    {
        public Lockable<bool> ShowPerson { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ShowDescription { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ShowAssetNumber { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ShowUnitCost { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ShowImage { get; set; } = new Lockable<bool>(true);

        public Lockable<TriStateOption> MoveItemToDefaultPlaceWhenApplyTag { get; set; } = new Lockable<TriStateOption>(TriStateOption.Never);

        public Lockable<TriStateOption> SelectReasonWhenMovingItem { get; set; } = new Lockable<TriStateOption>(TriStateOption.Never);

        public Lockable<TriStateOption> SelectPersonWhenMovingItem { get; set; } = new Lockable<TriStateOption>(TriStateOption.Never);

        /// <summary>
        /// Group tags the nested section with the text "Item Search"; the SKU, place, person and
        /// collection sections use the same pattern.
        /// </summary>
        [Group("Item Search")]
        public TorrimexMobileItemSearchSettings SearchSettings { get; set; } = new TorrimexMobileItemSearchSettings();
    }

    /// <summary>
    /// Only item name and tag number search start on. The other seven options have no initializer
    /// and stay null until assigned.
    /// </summary>
    public class TorrimexMobileItemSearchSettings : ISetting
    {
        public Lockable<bool> SearchItemName { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchItemTagNumber { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ExactTextMatch { get; set; }

        public Lockable<bool> FullWordMatch { get; set; }

        public Lockable<bool> SearchAssetNumber { get; set; }

        public Lockable<bool> SearchSKUName { get; set; }

        public Lockable<bool> SearchSKUNumber { get; set; }

        public Lockable<bool> SearchPlaceName { get; set; }

        public Lockable<bool> ShowConsumedItems { get; set; }
    }

    public class TorrimexMobileSkuSettings : ISetting
    {
        [Group("SKU Search")]
        public TorrimexMobileSkuSearchSettings SearchSettings { get; set; } = new TorrimexMobileSkuSearchSettings();
    }

    /// <summary>
    /// Five search fields start on, while ExactTextMatch stays null until it is assigned.
    /// </summary>
    public class TorrimexMobileSkuSearchSettings : ISetting
    {
        public Lockable<bool> SearchName { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchSKUNumber { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchItemCode { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchGTIN { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchCustomPrefix { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ExactTextMatch { get; set; }
    }

    /// <summary>
    /// All four bool settings stay null. Power starts at 100 high and 0 low, whereas the stocktake
    /// and order sections start low at 20.
    /// </summary>
    public class TorrimexMobileInventorySettings : ISetting
    {
        public Lockable<bool> NameInventories { get; set; }

        public Lockable<bool> EnableSKUGroups { get; set; }

        public Lockable<bool> IsResolveRequired { get; set; }

        public Lockable<bool> IsCreateEnabled { get; set; }

        public Lockable<double> HighReaderTxPowerPercent { get; set; } = new Lockable<double>(100d);

        public Lockable<double> LowReaderTxPowerPercent { get; set; } = new Lockable<double>(0d);
    }

    /// <summary>
    /// These members have the same names and defaults as the matching members of
    /// TorrimexMobileRetailOrderSettings. It is a separate class, so changing a default in one
    /// leaves the other as it was.
    /// </summary>
    public class TorrimexMobileOrderSettings : ISetting
    {
        public Lockable<bool> AutoDispatch { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> AutoReceive { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> AutoComplete { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ResolveUnknownSKUs { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ResolveUnknownItems { get; set; } = new Lockable<bool>(true);

        public Lockable<double> HighReaderTxPowerPercent { get; set; } = new Lockable<double>(100);

        public Lockable<double> LowReaderTxPowerPercent { get; set; } = new Lockable<double>(20);
    }

    public class TorrimexMobilePlaceSettings : ISetting
    {
        [Group("Place Search")]
        public TorrimexMobilePlaceSearchSettings SearchSettings { get; set; } = new TorrimexMobilePlaceSearchSettings();
    }

    /// <summary>
    /// Name, tag number and GLN search start on. ExactTextMatch, ApplyTagFilter and Filter stay
    /// null until assigned.
    /// </summary>
    public class TorrimexMobilePlaceSearchSettings : ISetting
    {
        public Lockable<bool> SearchName { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchTagNumber { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchGLN { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ExactTextMatch { get; set; }

        public Lockable<bool> ApplyTagFilter { get; set; }

        /// <summary>
        /// The filter text is a Lockable string whose wrapper is itself null on a new section; the
        /// person search section has the same pair.
        /// </summary>
        public Lockable<string> Filter { get; set; }
    }

    public class TorrimexMobilePersonSettings : ISetting
    {
        [Group("Person Search")]
        public TorrimexMobilePersonSearchSettings SearchSettings { get; set; } = new TorrimexMobilePersonSearchSettings();
    }

    /// <summary>
    /// Four search fields start on. ExactTextMatch, ApplyTagFilter and Filter stay null, as in the
    /// place search section.
    /// </summary>
    public class TorrimexMobilePersonSearchSettings : ISetting
    {
        public Lockable<bool> SearchGivenName { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchSurname { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> SearchTagNumber { get; set; } = new Lockable<bool>(true);
        
        public Lockable<bool> SearchEmail { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ExactTextMatch { get; set; }

        public Lockable<bool> ApplyTagFilter { get; set; }

        public Lockable<string> Filter { get; set; }
    }

    /// <summary>
    /// CanCompleteCollections stays null, and SearchSettings has no initializer either. Unlike the
    /// item, SKU, place and person sections, this one starts with no search section.
    /// </summary>
    public class TorrimexMobileCollectionSettings : ISetting
    {
        public Lockable<bool> CanCompleteCollections { get; set; }

        [Group("Collection Search")]
        public TorrimexMobileCollectionSearchSettings SearchSettings { get; set; }
    }

    /// <summary>
    /// Collection name search and active-only filtering start on, while ExactTextMatch and
    /// SearchReferencedEntities stay null.
    /// </summary>
    public class TorrimexMobileCollectionSearchSettings : ISetting
    {
        public Lockable<bool> SearchCollectionName { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ActiveCollectionsOnly { get; set; } = new Lockable<bool>(true);

        public Lockable<bool> ExactTextMatch { get; set; }

        public Lockable<bool> SearchReferencedEntities { get; set; }
    }
}
