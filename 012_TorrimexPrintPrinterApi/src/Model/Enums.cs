namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    /// Source used to populate a custom format part.
    /// </summary>
    public enum CustomFormatPartSource
    {
        /// <summary>
        /// Value comes from an existing substring/label field.
        /// </summary>
        LabelField,
        /// <summary>
        /// Value is entered into the custom part during print preparation.
        /// </summary>
        Constant,
        /// <summary>
        /// Same as LabelField (the name the WPF screens use).
        /// </summary>
        Field = LabelField,
        /// <summary>
        /// Same as Constant (fixed text).
        /// </summary>
        Literal = Constant,
        /// <summary>
        /// Same as Constant (fixed text).
        /// </summary>
        Static = Constant
    }

    /// <summary>
    /// Result of previewing or generating a custom formatted value.
    /// </summary>
    public enum CustomFormatPreviewOutcome
    {
        /// <summary>
        /// A non-empty value was generated.
        /// </summary>
        Value,
        /// <summary>
        /// No value was generated.
        /// </summary>
        Empty,
        /// <summary>
        /// Generation failed permanently.
        /// </summary>
        Failed
    }

    /// <summary>
    /// Severity of custom format validation output.
    /// </summary>
    public enum CustomFormatValidationSeverity
    {
        /// <summary>
        /// Blocks saving or printing the custom format.
        /// </summary>
        Error,
        /// <summary>
        /// Allows saving or printing while returning a warning.
        /// </summary>
        Warning
    }

    /// <summary>
    /// Owner type for extended properties.
    /// </summary>
    public enum ExtendedPropertyBelongsTo
    {
        /// <summary>
        /// Extended property belongs to a SKU.
        /// </summary>
        Sku,
        /// <summary>
        /// Extended property belongs to an order.
        /// </summary>
        Order
    }

    /// <summary>
    /// How an import column is identified.
    /// </summary>
    public enum ImportColumnMapperTypes
    {
        /// <summary>
        /// Column is identified by zero-based index.
        /// </summary>
        ColumnIndex,
        /// <summary>
        /// Column is identified by column name.
        /// </summary>
        ColumnName
    }

    /// <summary>
    /// Import template target print mode(s).
    /// </summary>
    public enum ImportTemplateFor
    {
        /// <summary>
        /// Direct file printing.
        /// </summary>
        DirectFilePrint = 0,
        /// <summary>
        /// SKU lookup printing.
        /// </summary>
        SkuPrint = 1
    }

    /// <summary>
    /// Map action behavior used by file import wizard definitions.
    /// </summary>
    public enum MapActionTypes
    {
        /// <summary>
        /// Passes the mapped value through without lookup.
        /// </summary>
        PassThrough,
        /// <summary>
        /// Uses the mapped value to lookup another value.
        /// </summary>
        Lookup,
        /// <summary>
        /// Uses the mapped value as quantity.
        /// </summary>
        Quantity
    }

    /// <summary>
    /// Defines printer client app exceptions/error types.
    /// </summary>
    public enum PrintAppErrorType
    {
        /// <summary>
        /// A model RFID tag was not embedded in the Bartender template.
        /// </summary>
        Rfid_Tag_Not_found_In_Template,
        /// <summary>
        /// Unable to connect to the server.
        /// </summary>
        Could_not_connect_to_server,
        /// <summary>
        /// Invalid asset passed to printer.
        /// </summary>
        Attempt_To_Print_Invalid_Asset,
        /// <summary>
        /// Unknown error.
        /// </summary>
        Unknown_Error_Occured,
        /// <summary>
        /// Unable to create printer.
        /// </summary>
        Could_Not_Create_Printer,
        /// <summary>
        /// Error creating print job.
        /// </summary>
        Error_Creating_Print_Job,
        /// <summary>
        /// Returned when no templates are found/configured.
        /// </summary>
        Missing_Default_Template,
        /// <summary>
        /// The server did not answer or failed a request.
        /// </summary>
        ServerDown,
        /// <summary>
        /// The app's local services (repos, scanner) could not be reached.
        /// </summary>
        CouldNotConnectToLocalServices,
        /// <summary>
        /// The connection failed while loading data.
        /// </summary>
        ConnectionIssue
    }

    /// <summary>
    /// Defines all print model types.
    /// </summary>
    public enum PrintModelType
    {
        /// <summary>
        /// Print SKU tag for tag distribution.
        /// </summary>
        PrintSkuTag,
        /// <summary>
        /// Print SKU tag for tag distribution and create the corresponding item.
        /// </summary>
        PrintSkuTagAndCreateItem,
        /// <summary>
        /// Print tag for an existing item.
        /// </summary>
        PrintItemTag,
        /// <summary>
        /// Print tag for an order.
        /// </summary>
        PrintOrderTag,
        /// <summary>
        /// Print order tag for tag distribution and create the corresponding item.
        /// </summary>
        PrintOrderTagAndCreateItem,
        /// <summary>
        /// Fast tag print request.
        /// </summary>
        FastTag,
        /// <summary>
        /// Print tag request originating from file.
        /// </summary>
        FromFile,
        /// <summary>
        /// Fast tag print for tag distribution and create the corresponding item.
        /// </summary>
        FastTagAndCreate
    }

    /// <summary>
    /// Template service type selector.
    /// </summary>
    public enum PrintTemplateType
    {
        /// <summary>
        /// Printer API (Bartender) template service.
        /// </summary>
        Bartender,
        /// <summary>
        /// Manage API (Torrimex native) template service.
        /// </summary>
        TorrimexNative
    }

    /// <summary>
    /// Selector options for substring models/properties.
    /// </summary>
    public enum SubstringPropertyTypeOptions
    {
        /// <summary>
        /// Core asset substring.
        /// </summary>
        Core,
        /// <summary>
        /// Extended property substring.
        /// </summary>
        ExtendedProperty,
        /// <summary>
        /// Internal substring e.g. Status, Qty, Weight
        /// </summary>
        Internal,
        /// <summary>
        /// Template substring.
        /// </summary>
        Template,
        /// <summary>
        /// Basic (core) item property; the same value as Core.
        /// </summary>
        BasicProperty = Core,
        /// <summary>
        /// Property read from a template's substrings; the same value as Template.
        /// </summary>
        ExtendedTemplateProperty = Template,
        /// <summary>
        /// Internal substring; the same value as Internal.
        /// </summary>
        InternalSubString = Internal
    }
}
