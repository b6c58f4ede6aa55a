/*
 * Settings an outputter reads: console echo, a custom exception formatter, and verbose logging.
 */
using System;

namespace Melvetor.Squid.Logging.Contract
{
    public interface IBaseLogOutputterConfig
    {
        bool LogToConsole { get; }

        Func<Exception?, string>? CustomExceptionFormatter { get; }

        bool VerboseLoggingEnabled { get; }
    }
}
