/*
 * Lists lock actions for a tag, with None last at four.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum UhfTagLockState
    {
        Lock = 0,
        Permalock = 1,
        Permaunlock = 2,
        Unlock = 3,
        None = 4
    }
}
