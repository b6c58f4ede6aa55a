/*
 * Holds search-key classes for service records, the items on them, SKUs and tasks. The
 * service-record item class extends AdvancedSearchPropertyBase and mixes three kinds of key:
 * undotted keys for the item row, ServiceRecord.-prefixed keys for the parent record, and
 * ServiceRecordExtendedProperties.-prefixed keys for the record's extended values. The item-detail
 * class has no base and gives Item.-prefixed item fields plus ItemExtendedProperties.-prefixed
 * extended values. The service-record, SKU and task classes extend the base and use undotted keys
 * only.
 */
namespace Navigator.SharedKernel.Constants
{
    public class AdvancedSearchServiceRecordItemProperties : AdvancedSearchPropertyBase
    {
        /// <summary>
        /// Id, Notes and the three Attribute keys name the item row's own fields. Similar names
        /// below, prefixed with ServiceRecord., name fields of the parent record.
        /// </summary>
        public const string Id = "Id";

        public const string Notes = "Notes";
        public const string Attribute1 = "Attribute1";
        public const string Attribute2 = "Attribute2";
        public const string Attribute3 = "Attribute3";

        /// <summary>
        /// The parent record's audit keys need the ServiceRecord. prefix. The inherited DateCreated
        /// and the keys beside it have no prefix, so their text differs from these.
        /// </summary>
        public const string ServiceRecordDateCreated = "ServiceRecord.DateCreated";
        public const string ServiceRecordCreatedByUserId = "ServiceRecord.CreatedByUserId";
        public const string ServiceRecordDateLastModified = "ServiceRecord.DateLastModified";
        public const string ServiceRecordLastModifiedByUserId = "ServiceRecord.LastModifiedByUserId";
        
        /// <summary>
        /// ServiceNumber, ServiceMasterId, ServiceMasterCode and the place keys leave the
        /// ServiceRecord word out of the constant name but keep the prefix in the text. They are
        /// named like the service-record class's keys but differ from them in value.
        /// </summary>
        public const string ServiceRecordId = "ServiceRecord.Id";
        public const string ServiceNumber = "ServiceRecord.ServiceNumber";
        public const string ServiceMasterId = "ServiceRecord.ServiceMasterId";
        public const string ServiceMasterCode = "ServiceRecord.ServiceMasterCode";
        public const string FromPlaceId = "ServiceRecord.FromPlaceId";
        public const string FromPlaceName = "ServiceRecord.FromPlaceName";
        public const string ToPlaceId = "ServiceRecord.ToPlaceId";
        public const string ToPlaceName = "ServiceRecord.ToPlaceName";

        /// <summary>
        /// ServiceRecordNotes carries the prefix in its name because the row's own key above
        /// already uses the name Notes, and a class cannot declare two members with the same name.
        /// </summary>
        public const string ServiceRecordNotes = "ServiceRecord.Notes";

        public const string AdjustedQty = "ServiceRecord.AdjustedQty";
        public const string ManualQty = "ServiceRecord.ManualQty";
        public const string RequestedQty = "ServiceRecord.RequestedQty";
        public const string ScannedQty = "ServiceRecord.ScannedQty";

        /// <summary>
        /// These reason keys belong to the parent record; the item row has no reason key of its
        /// own.
        /// </summary>
        public const string ReasonId = "ServiceRecord.ReasonId";
        public const string ReasonDescription = "ServiceRecord.ReasonDescription";

        public const string Status = "ServiceRecord.Status";
        public const string CompletedOn = "ServiceRecord.CompletedOn";

        public const string ScheduledDate = "ServiceRecord.ScheduledDate";

        /// <summary>
        /// The same naming rule as ServiceRecordNotes applies here, because the row's own keys
        /// already use the names Attribute1 to Attribute3.
        /// </summary>
        public const string ServiceRecordAttribute1 = "ServiceRecord.Attribute1";
        public const string ServiceRecordAttribute2 = "ServiceRecord.Attribute2";
        public const string ServiceRecordAttribute3 = "ServiceRecord.Attribute3";

        public const string ServiceTypeId = "ServiceRecord.ServiceTypeId";
        public const string ServiceTypeName = "ServiceRecord.ServiceTypeName";

        /// <summary>
        /// Each record extended-property key is the inherited base key's text with
        /// ServiceRecordExtendedProperties. in front. For example, ExtendedPropertyBoolValue
        /// becomes ServiceRecordExtendedProperties.ExtendedPropertyBoolValue.
        /// </summary>
        public const string ServiceRecordExtendedPropertyId = "ServiceRecordExtendedProperties.ExtendedPropertyId";
        public const string ServiceRecordExtendedPropertyStringValue = "ServiceRecordExtendedProperties.ExtendedPropertyStringValue";
        public const string ServiceRecordExtendedPropertyDateValue = "ServiceRecordExtendedProperties.ExtendedPropertyDateValue";
        public const string ServiceRecordExtendedPropertyDateTimeValue = "ServiceRecordExtendedProperties.ExtendedPropertyDateTimeValue";
        public const string ServiceRecordExtendedPropertyNumberValue = "ServiceRecordExtendedProperties.ExtendedPropertyNumberValue";
        public const string ServiceRecordExtendedPropertyDecimalValue = "ServiceRecordExtendedProperties.ExtendedPropertyDecimalValue";
        public const string ServiceRecordExtendedPropertyBoolValue = "ServiceRecordExtendedProperties.ExtendedPropertyBoolValue";
        public const string ServiceRecordExtendedPropertyOptionValue = "ServiceRecordExtendedProperties.ExtendedPropertyOptionValue";
    }

    /// <summary>
    /// Has no base class, so the undotted audit and extended-property keys cannot be reached
    /// through it. Its Item. keys, from Id down to UnitCost, have the same names and text as those
    /// in AdvancedSearchOrderLineItemProperties.
    /// </summary>
    public class AdvancedSearchServiceRecordItemDetailProperties
    {
        public const string Id = "Item.Id";
        public const string Name = "Item.Name";
        public const string AssetNumber = "Item.AssetNumber";
        public const string SkuId = "Item.SkuId";
        public const string SkuName = "Item.SkuName";

        public const string SkuNumber = "Item.SkuNumber";
        public const string SkuBarcodeNumber = "Item.SkuBarcodeNumber";

        /// <summary>
        /// Place and person fields sit one segment after Item., for example Item.PlaceName, with no
        /// nested Place segment.
        /// </summary>
        public const string PlaceId = "Item.PlaceId";
        public const string PlaceName = "Item.PlaceName";
        public const string PlaceLeftBower = "Item.PlaceLeftBower";
        public const string PlaceRightBower = "Item.PlaceRightBower";
        public const string DateLastMoved = "Item.DateLastMoved";

        public const string PersonId = "Item.PersonId";
        public const string PersonGivenName = "Item.PersonGivenName";
        public const string PersonSurname = "Item.PersonSurname";
        public const string PersonName = "Item.PersonName";
        public const string PersonEmail = "Item.PersonEmail";

        public const string TagNumber = "Item.TagNumber";
        public const string TagType = "Item.TagType";

        public const string State = "Item.State";
        public const string Description = "Item.Description";
        public const string UnitCost = "Item.UnitCost";

        /// <summary>
        /// The extended-value keys put ItemExtendedProperties. in front of the base key text. They
        /// cover generic kinds and named date, string and number kinds.
        /// </summary>
        public const string ExtendedPropertyId = "ItemExtendedProperties.ExtendedPropertyId";
        public const string ExtendedPropertyDateValue = "ItemExtendedProperties.ExtendedPropertyDateValue";
        public const string ExtendedPropertyDateTimeValue = "ItemExtendedProperties.ExtendedPropertyDateTimeValue";
        public const string ExtendedPropertyProductionDateValue = "ItemExtendedProperties.ExtendedPropertyProductionDateValue";
        public const string ExtendedPropertyPackagingDateValue = "ItemExtendedProperties.ExtendedPropertyPackagingDateValue";
        public const string ExtendedPropertySellByDateValue = "ItemExtendedProperties.ExtendedPropertySellByDateValue";
        public const string ExtendedPropertyExpirationDateValue = "ItemExtendedProperties.ExtendedPropertyExpirationDateValue";
        public const string ExtendedPropertyStringValue = "ItemExtendedProperties.ExtendedPropertyStringValue";
        public const string ExtendedPropertyBatchNumberValue = "ItemExtendedProperties.ExtendedPropertyBatchNumberValue";
        public const string ExtendedPropertySerialNumberValue = "ItemExtendedProperties.ExtendedPropertySerialNumberValue";
        public const string ExtendedPropertyLotNumberValue = "ItemExtendedProperties.ExtendedPropertyLotNumberValue";
        public const string ExtendedPropertyNumberValue = "ItemExtendedProperties.ExtendedPropertyNumberValue";
        public const string ExtendedPropertyDecimalValue = "ItemExtendedProperties.ExtendedPropertyDecimalValue";
        public const string ExtendedPropertyBoolValue = "ItemExtendedProperties.ExtendedPropertyBoolValue";
        /// <summary>
        /// The option key's text ends in ExtendedPropertyEpOptionsValue, not
        /// ExtendedPropertyOptionValue, so match on this exact text.
        /// </summary>
        public const string ExtendedPropertyOptionValue = "ItemExtendedProperties.ExtendedPropertyEpOptionsValue";
    }

    /// <summary>
    /// Holds undotted keys for the service record itself. Similar field names carry a
    /// ServiceRecord. prefix in the item class above, where they reach the parent record from an
    /// item row.
    /// </summary>
    public class AdvancedSearchServiceRecordProperties : AdvancedSearchPropertyBase
    {
        public const string Id = "Id";
        public const string ServiceNumber = "ServiceNumber";
        public const string ServiceMasterId = "ServiceMasterId";
        public const string ServiceMasterCode = "ServiceMasterCode";
        public const string FromPlaceId = "FromPlaceId";
        public const string FromPlaceName = "FromPlaceName";
        public const string ToPlaceId = "ToPlaceId";
        public const string ToPlaceName = "ToPlaceName";
        public const string Notes = "Notes";
        public const string AdjustedQty = "AdjustedQty";
        public const string ManualQty = "ManualQty";
        public const string RequestedQty = "RequestedQty";
        public const string ScannedQty = "ScannedQty";
        public const string ReasonId = "ReasonId";
        public const string ReasonDescription = "ReasonDescription";
        public const string Status = "Status";
        public const string CompletedOn = "CompletedOn";
        public const string ScheduledDate = "ScheduledDate";
        public const string Attribute1 = "Attribute1";
        public const string Attribute2 = "Attribute2";
        public const string Attribute3 = "Attribute3";

        public const string ServiceTypeId = "ServiceTypeId";
        public const string ServiceTypeName = "ServiceTypeName";
    }

    /// <summary>
    /// Holds undotted SKU keys. Compared with AdvancedSearchOrderLineSkuProperties, they lack the
    /// Sku. prefix and add ExternalRef. The encoding key's text is SkuEncodingType in both classes.
    /// </summary>
    public class AdvancedSearchSkuProperties : AdvancedSearchPropertyBase
    {
        public const string Id = "Id";
        public const string Name = "Name";
        public const string Description = "Description";
        public const string SkuNumber = "SkuNumber";
        public const string BarcodeNumber = "BarcodeNumber";

        public const string ExternalRef = "ExternalRef";
        public const string CompanyPrefix = "CompanyPrefix";
        public const string ItemReference = "ItemReference";
        public const string Indicator = "Indicator";
        public const string CustomPrefix = "CustomPrefix";
        public const string SkuType = "SkuType";
        public const string EncodingType = "SkuEncodingType";
        public const string InnerQuantity = "InnerQuantity";
        public const string ItemCode = "ItemCode";
        public const string UnitCost = "UnitCost";
        public const string IsSkuLevelCost = "IsSkuLevelCost";

        public const string TemplateId = "TemplateId";
        public const string TemplateName = "TemplateName";
    }


    /// <summary>
    /// Holds undotted task keys: schedule, sequence and timing fields; place, customer, contact,
    /// reason and user fields; and a group of keys whose text starts with Action.
    /// </summary>
    public class AdvancedSearchTaskProperties : AdvancedSearchPropertyBase
    {
        public const string Id = "Id";
        public const string Name = "Name";
        public const string Description = "Description";

        public const string TaskScheduleId = "TaskScheduleId";
        public const string TaskScheduleName = "TaskScheduleName";

        public const string TaskNo = "TaskNo";
        public const string Sequence = "Sequence";
        public const string Notes = "Notes";
        public const string DueDate = "DueDate";
        public const string StartTime = "StartTime";
        public const string EndTime = "EndTime";
        public const string Status = "Status";

        public const string PlaceId = "PlaceId";
        public const string PlaceName = "PlaceName";
        public const string CustomerId = "CustomerId";
        public const string CustomerName = "CustomerName";
        public const string ContactId = "ContactId";
        public const string ContactFullName = "ContactFullName";
        public const string ReasonId = "ReasonId";
        public const string ReasonCode = "ReasonCode";
        /// <summary>
        /// The assigned-to user and the completed-by user each have an Id key and a FullName key.
        /// </summary>
        public const string AssignedToUserId = "AssignedToUserId";
        public const string AssignedToUserFullName = "AssignedToUserFullName";
        public const string CompletedByUserId = "CompletedByUserId";
        public const string CompletedByUserFullName = "CompletedByUserFullName";

        public const string ActionTaskType = "ActionTaskType";
        public const string ActionCode = "ActionCode";
        public const string ActionDescription = "ActionDescription";
        public const string ActionNotes = "ActionNotes";
        public const string ActionStatus = "ActionStatus";
        public const string ActionSequence = "ActionSequence";
    }
}
