/*
 * Declares the client model's enumerations for stocktakes, templates, tasks, tags, change
 * tracking, record sources, uploads and notifications. Most members take implicit sequential
 * values from zero, so a stored number stays valid only while members keep their positions. Later
 * names are appended at the end or declared as aliases of existing values.
 */
using Torrimex.Client.Model.Conversion;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Torrimex.Client.Model.Enums
{
    public enum StocktakeScope
    {
        Full,
        Cycle,
        Spot,
        HotZone
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum SysTemplateFor
    {
        Device = 1,
        PortalRule = 2,
        Agent = 3
    }

    public enum SystemMessageType
    {
        FileUpload = 0,
        RfidPortal = 1
    }

    /// <summary>
    /// Each member name equals a ServiceType_ string in TorrimexConstants, so ToString on a value
    /// gives the matching constant.
    /// </summary>
    public enum SystemServiceType
    {
        DeliverSku,
        PickupSku,
        DeliverItem,
        PickupItem,
        DeliverGoods,
        PickupGoods
    }

    /// <summary>
    /// Implicit values run 0 to 4, and the CycleCount alias shares Cyclecount's value 3, so a
    /// switch can label only one of the two.
    /// </summary>
    public enum SystemTaskActionType
    {
        Service,
        Inventory,
        Cyclecount,
        Order,
        ItemSearch,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        CycleCount = Cyclecount
    }

    public enum TagAccessPolicyScope
    {
        Item = 0,
        Place = 1,
        Person = 2
    }

    public enum TagFor
    {
        ItemTag = 0,
        PlaceTag = 1,
        PersonTag = 2
    }

    public enum TagType
    {
        PassiveRfid = 0,
        ActiveRfid = 1,
        Barcode = 2,
        Bluetooth = 3,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Rfid = 4,
        /// <summary>
        /// RFID is 5, separate from Rfid (4) and PassiveRfid (0), and its name differs from Rfid
        /// only in case.
        /// </summary>
        RFID = 5
    }

    public enum TaskActionState
    {
        ToDo,
        InProgress,
        Completed,
        NoActionRequired
    }

    /// <summary>
    /// Order is 1 here but 3 in SystemTaskActionType, and the other members differ too, so a cast
    /// between the two enums changes meaning.
    /// </summary>
    public enum TaskActionType
    {
        Search,
        Order,
        Inventory,
        Cyclecount,
        Service
    }

    /// <summary>
    /// The EnumMember names, with spaces such as "In Progress", give each member's string form for
    /// the converter named above.
    /// </summary>
    [JsonConverter(typeof(TolerantStringEnumConverter))]
    public enum TaskMasterState
    {
        [EnumMember(Value = "To Do")]
        ToDo,
        [EnumMember(Value = "In Progress")]
        InProgress,
        [EnumMember(Value = "Completed")]
        Completed,
        [EnumMember(Value = "Cancelled")]
        Cancelled
    }

    /// <summary>
    /// Values rise with priority from Low 0 to High 2, so numeric comparison orders priorities.
    /// </summary>
    [JsonConverter(typeof(TolerantStringEnumConverter))]
    public enum TaskPriorityType
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    public enum TaskScheduleStatus
    {
        Pending,
        InProgress,
        Complete,
        Cancelled
    }

    /// <summary>
    /// Values are positional: String is 0, LotNumber is 17 and the appended Text is 18, so
    /// inserting a member earlier would renumber every later one.
    /// </summary>
    public enum TemplateDataTypes
    {
        String,
        Date,
        DateTime,
        Number,
        Decimal,
        Bool,
        SelectList,
        Item,
        Person,
        Place,
        Collection,
        BatchNumber,
        ProductionDate,
        PackagingDate,
        SellByDate,
        ExpirationDate,
        SerialNumber,
        LotNumber,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Text,
        Picker,
        CollectionPicker,
        Int,
        Boolean,
        Substring,
        Integer,
        Barcode,
        DateAndTime,
        DateTimeOffset,
        DateTimeOptional,
        MandatoryUserInput_DateTime,
        OptionalUserInput_Date,
        OptionalUserInput_DateTime,
        Weekly,
        Monthly,
        Quarterly,
        Yearly,
        Radio,
        Toggle,
        Reference,
        MultiReference,
        TreeReference,
        TreeMultiReference,
        None,
        Long,
        SingleSelect,
        DateOnly,
        TimeOnly,
        Time,
        Timestamp,
        MultiSelect,
        Code,
        Day,
        Month,
        Year,
        Weight,
        Option,
        Percentage,
        BoxNo,
        ExpiryDate,
        SerialNo,
        MONEY,
        INTEGER
    }

    public enum TemplateFor
    {
        Item,
        Place,
        Person,
        Collection,
        Task,
        Service,
        PortalRule,
        Agent,
        Device
    }

    public enum TokenGroupType
    {
        User = 0,
        Agent = 1
    }

    public enum TrackingState
    {
        Unchanged = 0,
        Added = 1,
        Modified = 2,
        Deleted = 3,
        /// <summary>
        /// Names the offline repos use for Added and Modified.
        /// </summary>
        New = Added,
        /// <summary>
        /// New equals Added (1) and Updated equals Modified (2), so a switch cannot label both
        /// names of a value; Untracked jumps to 7, leaving 4 to 6 unnamed.
        /// </summary>
        Updated = Modified,
        /// <summary>
        /// A row the offline repos have stored and no longer track.
        /// </summary>
        Untracked = 7
    }

    public enum SourceType
    {
        /// <summary>
        /// None is hidden from IntelliSense, but it is still 0 and the default of any unassigned
        /// SourceType.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        None,
        User,
        Inventory,
        CycleCount,
        FileImport,
        Order,
        OrderAllocate,
        ManualAllocate,
        OrderDispatch,
        OrderReceipt,
        ManualReceipt,
        OrderCancelled,
        OrderComplete,
        EventMonitor,
        ServiceRecord,
        Handheld,
        FileIntegrationService,
        CustomClient,
        Portal,
        TelemetryAgent,
        SyncAgent,
        PosReader,
        ApiAccess
    }

    public enum UploadMediaType
    {
        Image,
        Document,
        Hyperlink,
        Archive,
        LabelTemplate,
        Other
    }

    public enum UserNotificationReferenceType
    {
        Item,
        Place,
        Person,
        Collection,
        Sku,
        Order,
        Task,
        Inventory,
        CycleCount
    }

    public enum UserNotificationType
    {
        Alert,
        Inventory,
        CycleCount,
        Order,
        Task
    }
}
