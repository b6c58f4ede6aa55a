/*
 * Names lockable tag areas, numbered implicitly from zero in listed order.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum UhfTagLockTarget
    {
        KillPassword,
        AccessPassword,
        Epc,
        UserMemory
    }
}
