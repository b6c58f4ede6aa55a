/*
 * Watches the file at FilePath between StartWatching and StopWatching, raising FileEvent.
 */
using System;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IFileWatcher
    {
        string FilePath { get; set; }

        event EventHandler<FileWatcherEventArgs> FileEvent;

        void StartWatching();
        void StopWatching();
    }
}
