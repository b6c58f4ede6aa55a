using System;
using System.Collections.Concurrent;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Interfaces;

namespace SharedKernel.Tests
{
    /// <summary>
    /// Keeps every entry so tests can read what the code logged.
    /// </summary>
    public class TestLogger : ILogger
    {
        public ConcurrentQueue<(string Message, LogErrorLevel? Level, Exception Exception)> Entries { get; } =
            new ConcurrentQueue<(string, LogErrorLevel?, Exception)>();

        public void Log(string message) => Entries.Enqueue((message, null, null));

        public void Log(Exception exception, Guid? organisationId) => Entries.Enqueue((null, null, exception));

        public void Log(string message, Exception exception, Guid? organisationId) => Entries.Enqueue((message, null, exception));

        /// <summary>
        /// How many of the next leveled entries throw instead of being kept.
        /// </summary>
        public int FailNext { get; set; }

        public void Log(string message, LogErrorLevel level, Guid? organisationId)
        {
            if (FailNext-- > 0)
            {
                throw new InvalidOperationException("log store down");
            }
            Entries.Enqueue((message, level, null));
        }

        public void Log(string message, LogErrorLevel level, Exception exception, Guid? organisationId) => Entries.Enqueue((message, level, exception));
    }
}
