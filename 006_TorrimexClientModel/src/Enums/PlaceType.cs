/*
 * Place categories numbered 0 to 7. Store is the default value 0.
 */
namespace Torrimex.Client.Model.Enums;

public enum PlaceType
{
    Store,
    DC,
    Warehouse,
    Transit,
    Sold,
    Virtual,
    Customer,
    Supplier
}
