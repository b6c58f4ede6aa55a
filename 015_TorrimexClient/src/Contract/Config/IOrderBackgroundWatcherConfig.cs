namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Polling times of the order background watcher.
    /// </summary>
    public interface IOrderBackgroundWatcherConfig : IBackgroundWatcherConfig
    {
    }
}
