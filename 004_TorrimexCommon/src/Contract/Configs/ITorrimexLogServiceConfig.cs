/*
 * Read-only view of log settings: whether errors go to the API, and which levels.
 */
using Melvetor.Squid.Contract.Enums;
using System.Collections.Generic;

namespace Torrimex.Common.Contract.Configs
{
    public interface ITorrimexLogServiceConfig
    {
        bool LogErrorsToApi { get; }
        HashSet<ErrorLevel> ErrorLevelsToLogToApi { get; }
    }
}
