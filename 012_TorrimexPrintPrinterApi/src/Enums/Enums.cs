namespace Torrimex.Print.PrinterApi.Enums
{
    /// <summary>
    /// Supported barcode scanner input modes.
    /// </summary>
    public enum BarcodeScannerType
    {
        /// <summary>
        /// Scanner input through a serial connection.
        /// </summary>
        Serial,
        /// <summary>
        /// Scanner input through keyboard wedge behavior.
        /// </summary>
        Wedge,
        /// <summary>
        /// No device: scans are submitted in code (test mode).
        /// </summary>
        Dummy
    }

    /// <summary>
    /// Controls which print properties are shown by default.
    /// </summary>
    public enum PrintPropertiesVisibility
    {
        /// <summary>
        /// Show only properties used by the current print request.
        /// </summary>
        ShowUsedOnly = 0,
        /// <summary>
        /// Show every available print property.
        /// </summary>
        ShowAll = 1
    }

    /// <summary>
    /// Types accepted by the Bartender substring query interface.
    /// </summary>
    public enum QueryDefinitionDataType
    {
        /// <summary>
        /// Text value.
        /// </summary>
        String,
        /// <summary>
        /// Required GUID value.
        /// </summary>
        Guid,
        /// <summary>
        /// Nullable GUID value.
        /// </summary>
        NullableGuid,
        /// <summary>
        /// Integer value.
        /// </summary>
        Int,
        /// <summary>
        /// Decimal value.
        /// </summary>
        Decimal,
        /// <summary>
        /// Double value.
        /// </summary>
        Double,
        /// <summary>
        /// Date and time value without preserving offset.
        /// </summary>
        DateTime,
        /// <summary>
        /// Date and time value with UTC offset.
        /// </summary>
        DateTimeOffset,
        /// <summary>
        /// Boolean value.
        /// </summary>
        Boolean,
        /// <summary>
        /// Tag-type enum value.
        /// </summary>
        TagType,
        /// <summary>
        /// SKU-type enum value.
        /// </summary>
        SkuType,
        /// <summary>
        /// Item-state enum value.
        /// </summary>
        ItemStateType,
        /// <summary>
        /// Item production date.
        /// </summary>
        ProductionDate,
        /// <summary>
        /// Item packaging date.
        /// </summary>
        PackagingDate,
        /// <summary>
        /// Item sell-by date.
        /// </summary>
        SellByDate,
        /// <summary>
        /// Item expiration date.
        /// </summary>
        ExpirationDate,
        /// <summary>
        /// Item batch number.
        /// </summary>
        BatchNumber,
        /// <summary>
        /// Item serial number.
        /// </summary>
        SerialNumber,
        /// <summary>
        /// Item lot number.
        /// </summary>
        LotNumber
    }

    /// <summary>
    /// Bases that can be queried by print query definitions.
    /// </summary>
    public enum QueryDefinitionType
    {
        /// <summary>
        /// Item query base.
        /// </summary>
        Item
    }

    /// <summary>
    /// Logical operators supported by query-definition string syntax.
    /// </summary>
    public enum QueryLogicalOperator
    {
        /// <summary>
        /// Logical AND.
        /// </summary>
        And,
        /// <summary>
        /// Logical OR.
        /// </summary>
        Or,
        /// <summary>
        /// Logical NOT.
        /// </summary>
        Not,
        /// <summary>
        /// Opens an AND group.
        /// </summary>
        AndOpenGroup,
        /// <summary>
        /// Opens an OR group.
        /// </summary>
        OrOpenGroup,
        /// <summary>
        /// Closes the current group.
        /// </summary>
        CloseGroup
    }

    /// <summary>
    /// Overage calculation types.
    /// </summary>
    public enum OverageType
    {
        /// <summary>
        /// Overage is calculated as a percentage.
        /// </summary>
        Percentage,
        /// <summary>
        /// Overage is calculated from a defined range.
        /// </summary>
        Range
    }
}
