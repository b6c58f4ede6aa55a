/*
 * Item mover kinds, numbered 0 to 2, with Geocode as the default value.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum ItemMoverType
    {
        Geocode = 0,
        Manual,
        ManualWithReference
    }
}
