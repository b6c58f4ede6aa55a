/*
 * Carries one file-system change to handlers: its event type, the affected path, and the previous
 * file name, which defaults to an empty string.
 */
using System;

namespace Torrimex.Print.PrinterApi.Contract
{
    public class FileWatcherEventArgs : System.EventArgs
    {
        public FileWatcherEventType EventType { get; }

        public string FilePath { get; }

        public string OldFileName { get; }
        
        public FileWatcherEventArgs(FileWatcherEventType eventType, string filePath, string oldFileName = "")
        {
            EventType = eventType;
            FilePath = filePath;
            OldFileName = oldFileName;
        }
    }
}
