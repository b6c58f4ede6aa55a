namespace Torrimex.Client.Contract.Service
{
    /// <summary>
    /// Provides the ability for a platform to retrieve hardware id for the device.
    /// </summary>
    public interface IHardwareKeyService
    {

        /// <summary>
        /// Gets the unique hardware key of the device.
        /// </summary>
        string GetHardwareKey();
    }
}
