/*
 * Lists the file change kinds a watcher reports: created, deleted or renamed.
 */
namespace Torrimex.Print.PrinterApi.Contract
{
    public enum FileWatcherEventType
    {
        Created,
        Deleted,
        Renamed
    }
}
