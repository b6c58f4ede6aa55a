/*
 * Watches one directory for file name changes and republishes create, delete and rename events for
 * .csv files through FileEvent. StartWatching replaces any previous watcher, checks FilePath,
 * attaches the handlers and then enables events. StopWatching detaches and disposes the watcher.
 * Every handler passes the path through GuardAgainstUnwantedFiles first.
 */
using System;
using System.IO;
using Torrimex.Print.PrinterApi.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class TorrimexFileWatcher : IFileWatcher
    {
        private FileSystemWatcher _fileWatcher;

        public string FilePath { get; set; }

        public event EventHandler<FileWatcherEventArgs> FileEvent;

        public void StartWatching()
        {
            if (_fileWatcher != null)
            {
                StopWatching();
            }


            // A null, empty or missing directory raises ArgumentOutOfRangeException, after any
            // earlier watcher has already been stopped.
            if (string.IsNullOrEmpty(FilePath) || !Directory.Exists(FilePath))
            {
                throw new ArgumentOutOfRangeException("The specified Directory " + $"{FilePath}" +
                                                      " does not exist");
            }

            // Only file-name changes are watched, so content writes raise nothing; subdirectories
            // are not watched because IncludeSubdirectories keeps its default.
            _fileWatcher = new FileSystemWatcher
            {
                Path = FilePath,
                NotifyFilter = NotifyFilters.FileName,
            };

            _fileWatcher.Created += _fileWatcher_Created;
            _fileWatcher.Deleted += _fileWatcher_Deleted;
            _fileWatcher.Renamed += _fileWatcher_Renamed;
            // Events are enabled last, after all three handlers are attached.
            _fileWatcher.EnableRaisingEvents = true;

        }

        private void _fileWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (GuardAgainstUnwantedFiles(e.FullPath))
            {
                FileEvent?.Invoke(this, new FileWatcherEventArgs(FileWatcherEventType.Deleted, e.FullPath, ""));
            }
        }

        private void _fileWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (GuardAgainstUnwantedFiles(e.FullPath))
            {
                // Only the new path is filtered, so renaming a.tmp to a.csv is reported, while
                // a.csv to a.tmp is not. OldName is a name, not a full path.
                FileEvent?.Invoke(this, new FileWatcherEventArgs(FileWatcherEventType.Renamed, e.FullPath, e.OldName));
            }
        }

        private void _fileWatcher_Created(object sender, FileSystemEventArgs e)
        {
            if (GuardAgainstUnwantedFiles(e.FullPath))
            {
                FileEvent?.Invoke(this, new FileWatcherEventArgs(FileWatcherEventType.Created, e.FullPath, ""));
            }
        }

        public void StopWatching()
        {
            if (_fileWatcher != null)
            {
                _fileWatcher.Created -= _fileWatcher_Created;
                _fileWatcher.Deleted -= _fileWatcher_Deleted;
                _fileWatcher.Renamed -= _fileWatcher_Renamed;
                _fileWatcher.Dispose();
            }

            // Resetting to null lets StartWatching run again and makes repeated StopWatching calls
            // harmless.
            _fileWatcher = null;
        }

        /// <summary>
        /// To skip other non desired file type to inform to API. But we are using inbuilt event filter by :
        /// _fileWatcher.NotifyFilter = NotifyFilters.FileName
        /// </summary>
        private bool GuardAgainstUnwantedFiles(string fullFilePath)
        {
            if (Directory.Exists(fullFilePath))
            {
                return false;
            }

            var fileInfo = new FileInfo(fullFilePath);

            // The extension test is case-sensitive: "DATA.CSV" has ".CSV" and is skipped.
            if (fileInfo.Extension != ".csv")
            {
                return false;
            }

            return true;
        }
    }
}
