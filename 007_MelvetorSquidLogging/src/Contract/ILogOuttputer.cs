/*
 * Log sink contract: write one message with level and optional exception, report the log file
 * location, format exceptions, and hold an async callback for logged entries.
 */
using System;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Model;

namespace Melvetor.Squid.Logging.Contract
{
    public interface ILogOuttputer
    {
        string LogMessage(string message, ErrorLevel level = ErrorLevel.Info, Exception? e = null);

        string GetLogFilePath();

        string GetLogFileName();
        string FormatExceptionString(Exception e);

        Func<LoggedErrorMessage, Task<bool>>? OnMessageLoggedCallback { get; set; }
    }
}
