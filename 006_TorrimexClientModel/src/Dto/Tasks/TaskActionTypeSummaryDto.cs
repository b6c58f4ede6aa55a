/*
 * Task action type summary: type name and system flag over the entity base.
 */
namespace Torrimex.Client.Model.Dto.Tasks
{
    public class TaskActionTypeSummaryDto : EntityDtoBase
    {
        public string Type { get; set; }
        public bool SystemType { get; set; }
    }
}
