/*
 * Present is 0, Moved 1 and Missing 2, the reverse of Missing and Moved in ItemStateType.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum InventoryOutputStatusOptions
    {
        Present = 0,
        Moved,
        Missing
    }
}
