/*
 * Request to create a brand, optionally under a parent brand.
 */
using System;

namespace Torrimex.Client.Model.Dto.Brands
{
    public class AddBrandDto
    {
        public string Name { get; set; }
        public string ExternalRef { get; set; }
        public Guid? ParentBrandId { get; set; }
    }
}
