/*
 * Each mode is a single bit: Delete 1, Update 2, Create 4, Read 8. No member is 0, so a default
 * value matches none of them.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum DataAccessMode
    {
        Create = 0x04,
        Read = 0x08,
        Update = 0x02,
        Delete = 0x01,
    }
}
