namespace Torrimex.Client.Workflow
{
    /// <summary>
    /// Current state of a Stage
    /// </summary>
    public enum StageStates
    {
        /// <summary>
        /// WaitingToStart is 0, so a new or default stage starts in this state.
        /// </summary>
        WaitingToStart, //Default
        InProgress,
        Error,
        CompleteSuccess,
        CompleteError,
        Cancelled
    }
}
