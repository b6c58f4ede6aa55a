/*
 * Carries a product family update: the inherited name, external reference and description, plus
 * the Id to update. The second constructor fills all four from a detail DTO and needs a non-null
 * source.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Torrimex.Client.Model.Dto.ProductFamilies
{
   
    public class UpdateProductFamilyDto: AddProductFamilyDto
    {

        public Guid Id { get; set; }


    
        public UpdateProductFamilyDto()
        {

        }
        
        public UpdateProductFamilyDto(ProductFamilyDetailDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            ExternalRef = dto.ExternalRef;
            Description = dto.Description;
        }
    }
}
