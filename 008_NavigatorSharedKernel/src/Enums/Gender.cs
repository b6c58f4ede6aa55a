/*
 * Product gender categories, explicitly numbered 0 to 5, with Mens as the default.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum Gender
    {
        Mens = 0,

        Womens = 1,

        Boys = 2,

        Girls = 3,

        Unisex = 4,

        Kids = 5
    }
}
