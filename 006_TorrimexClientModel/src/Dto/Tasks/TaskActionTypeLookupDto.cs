/*
 * Id, type name and system flag of a task action type.
 */
using System;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class TaskActionTypeLookupDto
    {
        public Guid Id { get; set; }

        public string Type { get; set; }

        public bool SystemType { get; set; }
    }
}
