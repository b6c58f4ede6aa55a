/*
 * Default log settings: errors are sent to the API, with the Fatal, Error and Warn levels selected
 * for it.
 */
using Melvetor.Squid.Contract.Enums;
using System.Collections.Generic;

namespace Torrimex.Common.Contract.Configs
{
    public class DefaultTorrimexLogServiceConfig : ITorrimexLogServiceConfig
    {
        public bool LogErrorsToApi { get; set; } = true;
        public HashSet<ErrorLevel> ErrorLevelsToLogToApi { get; set; } = new HashSet<ErrorLevel>() { ErrorLevel.Fatal, ErrorLevel.Error, ErrorLevel.Warn };
    }
}
