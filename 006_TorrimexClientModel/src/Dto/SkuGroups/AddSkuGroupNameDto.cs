/*
 * Holds a new SKU group name; the string constructor sets Name directly.
 */
namespace Torrimex.Client.Model.Dto.SkuGroups
{
    public class AddSkuGroupNameDto
    {
        public AddSkuGroupNameDto(){}

        public AddSkuGroupNameDto(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
