/*
 * Request body for changing a service type, which can be filled from a summary by copying its Id
 * and Type.
 */
using System;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class UpdateServiceTypeDto
    {
        public Guid Id { get; set; }

        public string Type { get; set; }

        public UpdateServiceTypeDto()
        { }

        public UpdateServiceTypeDto(ServiceTypeSummaryDto dto)
        {
            Id = dto.Id;
            Type = dto.Type;
        }
    }
}
