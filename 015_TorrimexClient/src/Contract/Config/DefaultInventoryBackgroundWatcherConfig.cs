namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// The defaults are 5 minutes on startup and 1 minute while a task is in progress.
    /// </summary>
    public class DefaultInventoryBackgroundWatcherConfig : IInventoryBackgroundWatcherConfig
    {
        /// <summary>
        /// Polling times, initial time used on startup, and fast poll when a task is 'in progress'
        /// </summary>
        public int InitialPollTimeMs { get; set; } = 300000;
        /// <summary>
        /// The fast poll should stay shorter than the initial poll.
        /// </summary>
        public int FastPollTimeMs { get; set; } = 60000;
    }
}
