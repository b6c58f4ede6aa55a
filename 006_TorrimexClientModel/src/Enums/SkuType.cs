/*
 * SKU kinds: standard, kanban, or variable by percent or by quantity.
 */
namespace Torrimex.Client.Model.Enums;

public enum SkuType
{
    Standard,
    Kanban,
    VariablePercent,
    VariableQuantity,
}
