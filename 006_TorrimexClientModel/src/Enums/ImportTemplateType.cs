/*
 * Import template targets numbered from 1, so a default of 0 matches no member.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum ImportTemplateType
    {
        Items = 1,
        Places = 2,
        Persons = 3,
        Collections = 4,
        SKUs = 5,
    }
}
