/*
 * Stored by name in SQLite text columns, with Unknown beyond Inactive and Active.
 */
using SQLite;

namespace Melvetor.Squid.Hardware.Enum
{
    [StoreAsText]
    public enum GpioStatus
    {
        Inactive = 0,
        Active = 1,
        Unknown = 2
    }
}
