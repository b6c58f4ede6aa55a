/*
 * Update request holding a department's id, code and name, built empty or from a detail DTO.
 */
using System;

namespace Torrimex.Client.Model.Dto.MerchandiseDepartments
{
    public class UpdateMerchandiseDepartmentDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }

        public UpdateMerchandiseDepartmentDto() { }
        
        /// <summary>
        /// Expects a non-null dto, as its members are read directly.
        /// </summary>
        public UpdateMerchandiseDepartmentDto(MerchandiseDepartmentDetailDto dto)
        {
            Id = dto.Id;
            Code = dto.Code;
            Name = dto.Name;
        }
    }
}
