/*
 * Changes a task's status with optional comments and carries status changes for its actions in a
 * list that the constructor sets to empty.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class UpdateTaskStatusDto
    {
        public Guid Id { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskMasterState? Status { get; set; }

        public string Comments { get; set; }

        public IList<UpdateTaskActionStatusDto> TaskActions { get; set; }

        public UpdateTaskStatusDto()
        {
            TaskActions = new List<UpdateTaskActionStatusDto>();
        }
    }
}
