/*
 * Whether an order line is for a SKU or for a specific item.
 */
namespace Torrimex.Client.Model.Enums;
public enum OrderLineType
{
    SkuOrderLine,
    ItemOrderLine
}
