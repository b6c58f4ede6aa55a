/*
 * Changes the status of one task action, given by Id, with optional comments; the nullable status
 * goes through TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class UpdateTaskActionStatusDto
    {
        public Guid Id { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskActionState? Status { get; set; }

        public string Comments { get; set; }
    }
}
