/*
 * Entity kinds an event can concern, explicitly numbered 0 to 3.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum EventTypeEntity
    {
        Item = 0,
        Person = 1,
        Place = 2,
        Collection = 3,
    }
}
