/*
 * Chooses Match or NoMatch for a filter, with Match as zero and the default.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum UhfRfidFilterOp
    {
        Match = 0,
        NoMatch = 1
    }
}
