/*
 * TotalValidation is 0 and the default, and SkuValidation is 1.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum InventoryValidationType
    {
        TotalValidation = 0,
        SkuValidation
    }
}
