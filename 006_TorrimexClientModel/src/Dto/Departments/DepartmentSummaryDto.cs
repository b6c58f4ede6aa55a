/*
 * Department summary with a name, LeftBower and RightBower values, and manager and person counts.
 * Its Id reads and writes the base Id, so both share one value.
 */
using System;

namespace Torrimex.Client.Model.Dto.Departments
{
    public class DepartmentSummaryDto : EntityDtoBase
    {
        public new Guid Id { get => base.Id; set => base.Id = value; }

        public string Name { get; set; }

        public int LeftBower { get; set; }

        public int RightBower { get; set; }

        public int ManagerCount { get; set; }

        public int PersonCount { get; set; }
    }
}
