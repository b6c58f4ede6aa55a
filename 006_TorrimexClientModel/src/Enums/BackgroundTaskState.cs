namespace Torrimex.Client.Model.Enums
{
    /// <summary>
    /// Description of the different Background Task States in the Portal Server
    /// </summary>
    public enum BackgroundTaskState
    {
        /// <summary>
        /// Pending is 0, so an unset state reads as Pending. PendingRetry is 1.
        /// </summary>
        Pending,
        /// <summary>
        /// A task that has been retried after an error
        /// </summary>
        PendingRetry,
        Waiting,
        Processing,
        Complete,
        Errored,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Error = Errored,
        Completed = Complete,
        Failed = Errored
    }
}
