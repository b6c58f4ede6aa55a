
/*
 * Enumerations naming each kind of request per entity (media, collection, event type, item,
 * person, place, reason, SKU, template), plus a three-way outcome of handling online, offline or
 * with an error. Each request enum reserves 0 for Invalid, so a default-initialised value names no
 * operation.
 */
namespace Torrimex.Client.Repo.Offline
{
    public enum BaseCacheRequestTypes
    {
        Invalid = 0,
        /// <summary>
        /// Members after Invalid count up by one in declaration order, so inserting or reordering
        /// members shifts their integer values.
        /// </summary>
        UploadMedia,
        DeleteMedia,
        MakePrimaryImage
    }

    public enum CollectionCacheRequestTypes
    {
        Invalid = 0,
        CreateCollection,
        UpdateCollection,
        CompleteCollection,
        DeleteCollection,
        AddCollectionEventRecord
    }

    public enum EventTypeCacheRequestTypes
    {
        Invalid = 0,
        CreateEventType,
        UpdateEventType,
        DeleteEventType,
    }

    public enum ItemCacheRequestTypes
    {
        Invalid = 0,
        CreateItem,
        UpdateItem,
        UpdateItemPlace,
        UpdateItemPlaceFromPast,
        UpdateItemTag,
        UpdateItemGPS,
        DeleteItem,
        ConsumeItems,
        RestoreItems,
        UpdateItemQuantity,
        UpdateItemMultiplier,
        /// <summary>
        /// Counting from Invalid = 0, this member's value is 12.
        /// </summary>
        AddItemEventRecord
    }

    public enum OfflineBaseHandleMethod
    {
        /// <summary>
        /// With no Invalid member, the default value 0 is HandledOnline.
        /// </summary>
        HandledOnline,
        HandledOffline,
        Error
    }

    public enum PersonCacheRequestTypes
    {
        Invalid = 0,
        CreatePerson,
        UpdatePerson,
        UpdatePersonTag,
        UpdatePersonPlace,
        DeletePerson,
        AddPersonEventRecord
    }

    public enum PlaceCacheRequestTypes
    {
        Invalid = 0,
        CreatePlace,
        UpdatePlace,
        UpdatePlaceTag,
        UpdatePlaceGeoZone,
        DeletePlace,
        AddPlaceEventRecord
    }

    public enum ReasonCacheRequestTypes
    {
        Invalid = 0,
        CreateReason,
        UpdateReason,
        DeleteReason,
    }

    public enum SkuCacheRequestTypes
    {
        Invalid = 0,
        CreateSku,
        Updatesku,
        DeleteSku
    }

    public enum TemplateCacheRequestTypes
    {
        Invalid = 0,
        CreateTemplate,
        UpdateTemplate,
        DeleteTemplate
    }



}
