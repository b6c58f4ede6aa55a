/*
 * Entity kinds that file upload accepts, explicitly numbered 0 to 7, with Item as the default.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum FileUploadEntityType
    {
        Item = 0,
        ItemMovements = 1,
        Place = 2,
        Person = 3,

        Collection = 4,

        Sku = 5,
        Order = 6,
        ServiceRecord = 7,
    }
}
