/*
 * Request body for adding a task action type, carrying only its type name.
 */
namespace Torrimex.Client.Model.Dto.Tasks
{
    public class AddTaskActionTypeDto
    {
        public string Type { get; set; }
    }
}
