namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Same defaults as the inventory watcher: 300000 ms is 5 minutes and 60000 ms is 1 minute.
    /// </summary>
    public class DefaultOrderBackgroundWatcherConfig : IOrderBackgroundWatcherConfig
    {
        /// <summary>
        /// Polling times, initial time used on startup, and fast poll when a task is 'in progress'
        /// </summary>
        public int InitialPollTimeMs { get; set; } = 300000;
        public int FastPollTimeMs { get; set; } = 60000;
    }
}
