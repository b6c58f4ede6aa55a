/*
 * Sales channels with explicit values 0 to 2; InStore is the default.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum Channel
    {
        InStore = 0,
        Online = 1,
        Marketplace = 2
    }
}
