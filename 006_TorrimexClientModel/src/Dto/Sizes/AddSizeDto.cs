/*
 * Carries the name and external reference for creating a new size.
 */
namespace Torrimex.Client.Model.Dto.Sizes
{
    public class AddSizeDto
    {
        public string Name { get; set; }
        public string ExternalRef { get; set; }
    }
}
