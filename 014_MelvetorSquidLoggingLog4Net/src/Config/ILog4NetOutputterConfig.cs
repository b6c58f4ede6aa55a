/*
 * Logging-outputter configuration that adds the log4net XML configuration file path.
 */
using Melvetor.Squid.Logging.Contract;
using System;

namespace Melvetor.Squid.Logging.Log4Net.Config
{
    public interface ILog4NetOutputterConfig: IBaseLogOutputterConfig
    {
        String ConfigFileName { get; }
    }
}
