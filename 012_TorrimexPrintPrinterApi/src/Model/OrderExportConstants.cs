namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    /// Names used when exporting printed order items.
    /// </summary>
    public static class OrderExportConstants
    {
        /// <summary>
        /// Column name holding the exported tag number.
        /// </summary>
        public const string EXPORT_TAGNUMBER = "Export_TagNumber";

        /// <summary>
        /// Worksheet name for exported unique items.
        /// </summary>
        public const string EXPORT_UNIQUEITEM_SHEETNAME = "Items";
    }
}
