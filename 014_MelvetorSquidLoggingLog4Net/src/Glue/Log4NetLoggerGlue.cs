/*
 * Autofac registration extensions for log4net logging. RegisterLog4NetLoggingService first calls
 * RegisterLog4NetOutputter. That method registers a DefaultLog4NetOutputterConfig built from the
 * arguments as the single ILog4NetOutputterConfig and Log4NetOutputter as the singleton
 * ILogOuttputer. MelvetorLogService is then added as the singleton ILogService. Both methods
 * return the same builder so calls can be chained.
 */
using Autofac;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net;
using Melvetor.Squid.Logging.Log4Net.Config;
using Melvetor.Squid.Logging.Log4Net.Implementation;
using Melvetor.Squid.Logging.Log4Net.Outputter;
using System;

namespace Melvetor.Squid.Logging.Log4Net.Glue
{
    public static class Log4NetLoggerGlue
    {
        public static ContainerBuilder RegisterLog4NetLoggingService(this ContainerBuilder builder, String configPath = "log4net.config", bool verboseLogging = false, bool logToConsole = false, Func<Exception, string> customExceptionFormatter = null)
        {
            //register the outputter
            builder.RegisterLog4NetOutputter(configPath, verboseLogging, logToConsole, customExceptionFormatter);

            builder.RegisterType<MelvetorLogService>().As<ILogService>().SingleInstance();

            return builder;
        }

        public static ContainerBuilder RegisterLog4NetOutputter(this ContainerBuilder builder, String configPath = "log4net.config", bool verboseLogging = false, bool logToConsole = false, Func<Exception, string> customExceptionFormatter = null)
        {
            // register a default implementation of the log4net config
            builder.RegisterInstance(new DefaultLog4NetOutputterConfig(configPath, verboseLogging, logToConsole, customExceptionFormatter)).As<ILog4NetOutputterConfig>().SingleInstance();
            // Log4NetOutputter's constructor takes an ILog4NetOutputterConfig, so Autofac supplies
            // the instance registered just above.
            builder.RegisterType<Log4NetOutputter>().As<ILogOuttputer>().SingleInstance();
            return builder;
        }
    }
}
