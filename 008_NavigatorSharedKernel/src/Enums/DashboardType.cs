/*
 * Dashboard kinds: Asset is 0 and the default, and Inventory is 1.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum DashboardType
    {
        Asset = 0,
        Inventory = 1
    }
}
