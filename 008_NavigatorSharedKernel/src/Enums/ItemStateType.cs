/*
 * Item states are implicitly numbered 0 to 11. Here Missing is 1 and Moved is 2, the reverse of
 * InventoryOutputStatusOptions.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum ItemStateType
    {
        Present = 0,
        Missing,
        Moved,
        Cleared,
        Allocated,
        Received,
        Dispatched,
        Consumed,
        Reserved,
        OnLoan,
        Returned,
        Restored
    }
}
