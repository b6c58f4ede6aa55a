/*
 * Names the power source, with Battery as zero and the default.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum PowerSource
    {
        Battery = 0,
        Ac = 1,
        Usb = 2,
        Wireless = 3,
        Other = 4
    }
}
