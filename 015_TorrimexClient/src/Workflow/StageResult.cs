/*
 * Carries whether a workflow stage's function or fail function succeeded.
 */
namespace Torrimex.Client.Workflow
{
    public class StageResult
    {
        public bool IsSuccessful { get; set; }
        public StageResult(bool success)
        {
            IsSuccessful = success;
        }
    }
}
