/*
 * Update request for a brand, built from a detail view by copying Id, Name, ExternalRef and
 * ParentBrandId.
 */
using System;

namespace Torrimex.Client.Model.Dto.Brands
{
    public class UpdateBrandDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ExternalRef { get; set; }
        public Guid? ParentBrandId { get; set; }

        public UpdateBrandDto() { }
        /// <summary>
        /// dto must be non-null; the first member access throws otherwise.
        /// </summary>
        public UpdateBrandDto(BrandDetailDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            ExternalRef = dto.ExternalRef;
            ParentBrandId = dto.ParentBrandId;
        }
    }
}
