namespace Melvetor.Squid.Hardware.Contract.Services
{
    /// <summary>
    /// Tells whether this device holds a licence to read RFID tags.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// True when the device is licensed.
        /// </summary>
        bool IsDeviceLicensed();
    }
}
