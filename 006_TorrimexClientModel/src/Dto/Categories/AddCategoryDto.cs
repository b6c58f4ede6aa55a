/*
 * Request to create a category, optionally under a parent category.
 */
using System;

namespace Torrimex.Client.Model.Dto.Categories
{
    public class AddCategoryDto
    {
        public string Name { get; set; }
        public string ExternalRef { get; set; }
        public Guid? ParentCategoryId { get; set; }
    }
}
