/*
 * Lifecycle stages of a SKU, from draft to discontinued, numbered 0 to 4.
 */
namespace Torrimex.Client.Model.Enums;

public enum SkuLifecycleState
{
    Draft,
    Active,
    Clearance,
    EOL,
    Discontinued
}
