/*
 * Request body for creating a style, carrying only its name and external reference.
 */
namespace Torrimex.Client.Model.Dto.Styles
{
    public class AddStyleDto
    {
        public string Name { get; set; }
        public string ExternalRef { get; set; }
    }
}
