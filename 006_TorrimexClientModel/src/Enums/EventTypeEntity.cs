/*
 * Entity kinds an event type can apply to, numbered 0 to 3.
 */
namespace Torrimex.Client.Model.Enums;

public enum EventTypeEntity
{
    Item,
    Person,
    Place,
    Collection,
}
