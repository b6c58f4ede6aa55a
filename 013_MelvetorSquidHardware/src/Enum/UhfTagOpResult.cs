/*
 * Outcome of a tag operation: zero is Success, and each other value names a tag or reader failure.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum UhfTagOpResult
    {
        Success = 0,
        TagMemoryOverrunError = 1,
        TagMemoryLockedError = 2,
        InsufficientPower = 3,
        NonspecificTagError = 4,
        NoResponseFromTag = 5,
        NonspecificReaderError = 6
    }
}
