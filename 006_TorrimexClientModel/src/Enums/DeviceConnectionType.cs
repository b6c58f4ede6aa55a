/*
 * How a device connects: over a serial line or over TCP.
 */
namespace Torrimex.Client.Model.Enums;

public enum DeviceConnectionType
{
    Serial,
    Tcp
}
