/*
 * Validation sources, numbered 0 to 2, with ExternalCount as the default value.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum InventoryValidationSource
    {
        ExternalCount = 0,
        LastInventoryCount,
        CurrentStock,
    }
}
