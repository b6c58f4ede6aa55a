/*
 * Plain holder for the log4net outputter options. It is filled once by its constructor, and its
 * setters stay public.
 */
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Log4Net.Config;
using System;

namespace Melvetor.Squid.Logging.Log4Net.Implementation
{
    public class DefaultLog4NetOutputterConfig: ILog4NetOutputterConfig
    {
        public String ConfigFileName { get; set; }
        public bool VerboseLoggingEnabled { get; set; }
        public bool LogToConsole { get; set; }
        public Func<Exception, string> CustomExceptionFormatter { get; set; }

        public DefaultLog4NetOutputterConfig(String configPath, bool verboseLogging, bool logToConsole, Func<Exception, string> customExceptionFormatter = null)
        {
            // This stores the result of GetFullyQualifiedFileName rather than the raw argument.
            // Log4NetOutputter opens this value as a FileInfo.
            ConfigFileName = configPath.GetFullyQualifiedFileName();
            VerboseLoggingEnabled = verboseLogging;
            LogToConsole = logToConsole;
            CustomExceptionFormatter = customExceptionFormatter;
        }
    }
}
