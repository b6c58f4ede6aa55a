namespace Torrimex.Print.PrinterApi.Implementation
{
    /// <summary>
    /// Supported printer driver SDKs.
    /// </summary>
    public enum PrinterDriverType
    {
        /// <summary>
        /// In-memory mock driver.
        /// </summary>
        Mock,
        /// <summary>
        /// BarTender label-template driver.
        /// </summary>
        Bartender,
        /// <summary>
        /// SATO printer driver.
        /// </summary>
        Sato,
        /// <summary>
        /// Zebra printer driver.
        /// </summary>
        Zebra
    }

    /// <summary>
    /// Import flows supported by printer API helpers.
    /// </summary>
    public enum FileImportType
    {
        /// <summary>
        /// Prints every mapped row as a direct file print.
        /// </summary>
        DirectFilePrint,
        /// <summary>
        /// Looks up SKUs from mapped rows and prints each found SKU.
        /// </summary>
        SkuLookupAndPrint,
        /// <summary>
        /// Looks up SKUs, prints, then creates and prints matching items.
        /// </summary>
        SkuLookupPrintAndCreateItem,
        /// <summary>
        /// Same as DirectFilePrint (the name the WPF screens use).
        /// </summary>
        BarcodeValue = DirectFilePrint,
        /// <summary>
        /// Same as SkuLookupAndPrint.
        /// </summary>
        SkuId = SkuLookupAndPrint,
        /// <summary>
        /// Same as SkuLookupPrintAndCreateItem.
        /// </summary>
        CreateSkuItems = SkuLookupPrintAndCreateItem
    }

    /// <summary>
    /// Printer transport/comms types.
    /// </summary>
    public enum PrinterCommsType
    {
        /// <summary>
        /// Network communication.
        /// </summary>
        Network,
        /// <summary>
        /// USB communication.
        /// </summary>
        Usb,
        /// <summary>
        /// Network (LAN) communication; the same value as Network.
        /// </summary>
        LAN = Network
    }
}
