/*
 * Carries the name, external reference and description needed to create a product family.
 */
using System.ComponentModel.DataAnnotations;

namespace Torrimex.Client.Model.Dto.ProductFamilies
{
    public class AddProductFamilyDto
    {
        public string Name { get; set; }

        public string ExternalRef { get; set; }

        public string Description { get; set; }
    }
}
