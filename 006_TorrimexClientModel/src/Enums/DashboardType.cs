/*
 * Dashboard kinds: Asset is 0 and Inventory is 1.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum DashboardType
    {
        Asset,
        Inventory,
    }
}
