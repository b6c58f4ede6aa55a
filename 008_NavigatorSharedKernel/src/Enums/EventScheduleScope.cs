/*
 * Schedule scopes are implicitly numbered 0 to 8, and Global, at 0, is the default scope.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum EventScheduleScope
    {
        Global = 0,
        AssignedPlace,
        Department,
        Sku,
        Template,
        Item,
        Person,
        Place,
        Collection
    }
}
