/*
 * Update request for a category, built from a detail view by copying its id, name, external
 * reference and parent id.
 */
using System;

namespace Torrimex.Client.Model.Dto.Categories
{
    public class UpdateCategoryDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ExternalRef { get; set; }
        public Guid? ParentCategoryId { get; set; }

        public UpdateCategoryDto() { }

        /// <summary>
        /// A null dto throws at the first member access.
        /// </summary>
        public UpdateCategoryDto(CategoryDetailDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            ExternalRef = dto.ExternalRef;
            ParentCategoryId = dto.ParentCategoryId;
        }
    }
}
