/*
 * Entity kinds an advanced search can target, explicitly numbered 0 to 11. Besides the main
 * entities it covers item state history, item movements, order lines and service record items.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum AdvancedSearchLookupType
    {
        Item = 0,

        ItemStateHistory = 1,

        Sku = 2,

        Place = 3,

        Person = 4,

        Collection = 5,

        Order = 6,

        Task = 7,

        ItemMovement = 8,

        OrderLine = 9,

        ServiceRecord = 10,

        ServiceRecordItem = 11
    }
}
