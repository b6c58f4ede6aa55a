/*
 * Update request for a style; the constructor copies Id, Name and ExternalRef from a detail DTO,
 * which must not be null.
 */
using System;

namespace Torrimex.Client.Model.Dto.Styles
{
    public class UpdateStyleDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ExternalRef { get; set; }

        public UpdateStyleDto() { }

        public UpdateStyleDto(StyleDetailDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            ExternalRef = dto.ExternalRef;
        }
    }
}
