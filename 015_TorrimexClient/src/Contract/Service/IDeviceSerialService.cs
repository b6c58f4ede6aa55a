using System;

namespace Torrimex.Client.Contract.Service
{
    public interface IDeviceSerialService
    {
        /// <summary>
        /// Generates a deterministic GUID based on the device serial.
        /// </summary>
        /// <param name="namespaceGuid">
        /// The namespace GUID to use for name-based generation. 
        /// If null, uses the DeviceId from UserSettings.
        /// </param>
        /// <returns>A GUID that will be the same for the same device serial and namespace.</returns>
        Guid GetDeviceGuid(Guid? namespaceGuid = null);

        /// <summary>
        /// Gets the device serial.
        /// </summary>
        string GetDeviceSerial();
    }
}
