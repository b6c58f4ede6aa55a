namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Polling times of the inventory background watcher.
    /// </summary>
    public interface IInventoryBackgroundWatcherConfig : IBackgroundWatcherConfig
    {
    }
}
