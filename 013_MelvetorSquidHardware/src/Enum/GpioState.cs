/*
 * Stored by name in SQLite text columns; High is zero and True aliases it.
 */
using SQLite;

namespace Melvetor.Squid.Hardware.Enum
{
    [StoreAsText]
    public enum GpioState
    {
        High = 0,
        Low = 1,
        True = High,
        False = Low
    }
}
