using Torrimex.Client.Repo;

namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Both values are intervals in milliseconds.
    /// </summary>
    public interface IBackgroundWatcherConfig
    {
        /// <summary>
        /// Polling times, initial time used on startup, and fast poll when a task is 'in progress'
        /// </summary>
        int InitialPollTimeMs { get; set; }
        /// <summary>
        /// The interval used while a task is in progress.
        /// </summary>
        int FastPollTimeMs { get; set; }
    }
}
