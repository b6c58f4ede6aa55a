namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.EventArgs;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// A barcode reader, raising raw barcodes and, for GS1 codes, their application identifiers.
    /// </summary>
    public interface IBarcodeReader : IDevice
    {
        /// <summary>
        /// Raised for a barcode that parses into GS1 application identifiers.
        /// </summary>
        event EventHandler<Gs1BarcodeEventArgs> Gs1BarcodeEvent;

        /// <summary>
        /// Raised for a barcode that holds no GS1 application identifiers.
        /// </summary>
        event EventHandler<BarcodeEventArgs> NonGs1BarcodeEvent;

        /// <summary>
        /// Raised for every barcode read.
        /// </summary>
        event EventHandler<BarcodeEventArgs> BarcodeEvent;

        /// <summary>
        /// True when the reader scans with a camera.
        /// </summary>
        bool UseCamera { get; }

        /// <summary>
        /// Triggers a scan; the result arrives through the events.
        /// </summary>
        void ReadBarcode();

        /// <summary>
        /// Scans once and returns the barcode.
        /// </summary>
        Task<string> ReadSingleBarcode();
    }
}
