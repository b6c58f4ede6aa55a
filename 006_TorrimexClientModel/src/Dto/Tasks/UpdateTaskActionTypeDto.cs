/*
 * Update request for a task action type, built only from its summary DTO's Id and Type.
 */
using System;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class UpdateTaskActionTypeDto
    {
        public Guid Id { get; set; }
        public string Type { get; set; }

        public UpdateTaskActionTypeDto(TaskActionTypeSummaryDto dto)
        {
            Id = dto.Id;
            Type = dto.Type;
        }
    }
}
