/*
 * Routes logging calls to log4net. The constructor gets a logger named after this class and loads
 * the XML file named in the config into that logger's repository. It then logs whether verbose
 * logging is on. LogMessage appends formatted exception text and passes the result to
 * WriteDirectToLog, which maps each ErrorLevel onto a log4net method. The base class's LogMessage
 * runs afterwards. GetLogFileName and GetLogFilePath scan the repository's appenders for the first
 * file appender and return its file or its directory.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net.Appender;
using Melvetor.Squid.Logging.Log4Net.Config;
using Melvetor.Squid.Logging.OutputterBase;
using System;
using System.IO;
using System.Reflection;

namespace Melvetor.Squid.Logging.Log4Net.Outputter
{
    public class Log4NetOutputter: CallbackOutputterBase, ILogOuttputer
    {
        private ILog _logger;
        private bool _verboseLoggingEnabled;

        public Func<Exception, string> CustomExceptionFormatter { get; set; }

        public Log4NetOutputter(ILog4NetOutputterConfig config): base(config)
        {
            CustomExceptionFormatter = config.CustomExceptionFormatter;

            // GetCurrentMethod().DeclaringType resolves to Log4NetOutputter, so the logger is
            // named after this type.
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
              
            FileInfo info = new FileInfo(config.ConfigFileName);
            // Configuration must happen before the Info call below, or that message would not
            // reach the configured appenders.
            XmlConfigurator.Configure(_logger.Logger.Repository, info);
            _verboseLoggingEnabled = config.VerboseLoggingEnabled;
            _logger.Info(string.Format("Verbose Logging: {0}", _verboseLoggingEnabled));
        }
        public override string LogMessage(string message, ErrorLevel level, Exception e = null)
        {
            // When e is null, only the message is written. Otherwise the exception text follows on
            // a new line after "\r\n".
            this.WriteDirectToLog(message + ((e != null) ? "\r\n" + this.FormatExceptionString(e) : ""), level);

            return base.LogMessage(message, level, e);
        }

        public override void WriteDirectToLog(string message, ErrorLevel level)
        {
            switch (level)
            {
                case ErrorLevel.Debug:
                    _logger.Debug(message);
                    break;
                case ErrorLevel.Info:
                    _logger.Info(message);
                    break;
                case ErrorLevel.Warn:
                    _logger.Warn(message);
                    break;
                case ErrorLevel.Error:
                    _logger.Error(message);
                    break;
                case ErrorLevel.Fatal:
                    _logger.Fatal(message);
                    break;
                // Verbose messages are written at Info level, and only when verbose logging is
                // enabled. Otherwise they are dropped.
                case ErrorLevel.Verbose:
                    {
                        if (_verboseLoggingEnabled)
                        {
                            _logger.Info(message);
                        }
                    }
                    break;
                // Any ErrorLevel value not listed above is logged at Info.
                default:
                    _logger.Info(message);
                    break;
            }
        }

        public override string GetLogFilePath()
        {
            string fileName = null;
            var appenders = _logger.Logger.Repository.GetAppenders();
            foreach (var appender in appenders)
            {
                Type type = appender.GetType();
                // The check matches exact types only, so subclasses of these three appenders are
                // skipped. The first match ends the scan.
                if (type.Equals(typeof(FileAppender))
                    || type.Equals(typeof(RollingFileAppender))
                    || type.Equals(typeof(DateTimeRollingFileAppender)))
                {
                    fileName = ((FileAppender)appender).File;
                    break;
                }
            }

            // With no matching appender, the result is null instead of a directory.
            if (fileName == null)
            {
                return null;
            }
            FileInfo info = new FileInfo(fileName);
            return info.DirectoryName;
        }

        public override string GetLogFileName()
        {
            string fileName = null;
            var appenders = _logger.Logger.Repository.GetAppenders();
            foreach(var appender in appenders)
            {
                Type type = appender.GetType();
                if(type.Equals(typeof(FileAppender)) 
                    || type.Equals(typeof(RollingFileAppender)) 
                    || type.Equals(typeof(DateTimeRollingFileAppender)))
                {
                    fileName = ((FileAppender)appender).File;
                    break;
                }
            }

            return fileName;
        }

        public override string FormatExceptionString(Exception e)
        {
            try
            {
                // If the custom formatter throws, the default CreateExceptionString result is used
                // instead. A null returned by the formatter is passed through unchanged.
                if(CustomExceptionFormatter != null)
                {
                    return CustomExceptionFormatter.Invoke(e);
                }
            }
            catch (Exception)
            {
                // If a custom formatter fails we fall back to the default formatter
            }
            return e.CreateExceptionString();
        }
    }
}
