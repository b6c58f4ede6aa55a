/*
 * Entity lists a lookup can search: items, places, persons or users.
 */
namespace Torrimex.Client.Model.Enums;
public enum LookupOption
{
    Items,
    Places,
    Persons,
    Users
}
