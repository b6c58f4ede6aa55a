/*
 * Serial is 0 and Tcp is implicitly 1; Serial is the default.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum DeviceConnectionType
    {
        Serial = 0,
        Tcp
    }
}
