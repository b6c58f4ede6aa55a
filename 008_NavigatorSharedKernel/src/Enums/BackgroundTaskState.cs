/*
 * Task states are implicitly numbered 0 to 5, and Pending is the default value.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum BackgroundTaskState
    {
        Pending = 0,
        PendingRetry,
        Waiting,
        Processing,
        Complete,
        Errored
    }
}
