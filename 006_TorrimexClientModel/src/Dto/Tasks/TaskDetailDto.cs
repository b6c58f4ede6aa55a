/*
 * Full read model of a task: the summary fields plus customer, actions, media and extended
 * properties, each list starting empty rather than null.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Customers;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class TaskDetailDto : TaskSummaryDto
    {
        public CustomerSummaryDto Customer { get; set; }
        public IList<ReadTaskActionDto> TaskActions { get; set; } = new List<ReadTaskActionDto>();
        public IList<ReadMediaDto> Media { get; set; } = new List<ReadMediaDto>();
        public IList<GenericReadExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericReadExtendedPropertyDto>();
    }
}
