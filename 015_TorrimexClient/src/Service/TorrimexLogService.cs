/*
 * Extends the Melvetor log service so that logged messages are also forwarded to an error API
 * through IErrorRepo. The constructor registers LogMessageToApi as the outputter's callback, whose
 * result tells the outputter whether a message is finished with. Which levels are forwarded comes
 * from the config, with Verbose stripped out at construction. Offline and unauthenticated states
 * are noted once each in the internal log, and unsendable messages are given up after a day.
 */
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Helpers;
using Torrimex.Client.Model.Dto.ErrorLogs;
using Torrimex.Client.Repo.Offline;
using Torrimex.Common.Contract.Configs;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Model;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Service
{
    public class TorrimexLogService : MelvetorLogService
    {
        private readonly ITorrimexLogServiceConfig _logServiceConfig;
        private readonly IErrorRepo _errorRepo;

        public event EventHandler<MessageLoggedToApiEventArgs>? OnMessageLoggedToApi;

        /// <summary>
        /// Only a CallbackOutputterBase outputter can report queued callback messages; any other
        /// outputter gives false.
        /// </summary>
        public bool HasQueuedCallbackLogs => (_logOutputter as Melvetor.Squid.Logging.OutputterBase.CallbackOutputterBase)?.HasQueuedCallbackLogs ?? false;

        public TorrimexLogService(ITorrimexLogServiceConfig logServiceConfig, ILogOuttputer logOutputter, IErrorRepo errorRepo) : base(logOutputter)
        {
            _logServiceConfig = logServiceConfig;
            _errorRepo = errorRepo;

            if (_logServiceConfig.ErrorLevelsToLogToApi?.Contains(ErrorLevel.Verbose) ?? false)
            {
                logOutputter.LogMessage("Removing 'Verbose' from ErrorLevelsToLogToApi as verbose errors will not be logged by the API", ErrorLevel.Information, null);
                // The list is changed in place on the config object itself.
                _logServiceConfig.ErrorLevelsToLogToApi!.Remove(ErrorLevel.Verbose);
            }

            logOutputter.OnMessageLoggedCallback = LogMessageToApi;
        }

        /// <summary>
        /// These flags make the offline and unauthenticated notices appear once per outage; each is
        /// cleared, with a recovery notice, when the repo is usable again.
        /// </summary>
        private bool _offlineMessageLogged;
        private bool _unAuthMessageLogged;
        // <summary>
        // Return true if the messages was either sent successfully or it is 24 hours old
        // </summary>
        private async Task<bool> LogMessageToApi(LoggedErrorMessage arg)
        {
            // Besides a sent or expired message, true is also returned for levels not meant for
            // the API and for failures that are not connectivity problems; false comes only while
            // the message is recent and the repo is offline or unauthenticated, or after a
            // connectivity failure.
            if (ShouldLogErrorToApi(arg.ErrorLevel))
            {
                if (_errorRepo.IsOnline && _errorRepo.IsAuthenticated)
                {
                    if (_offlineMessageLogged)
                    {
                        _offlineMessageLogged = false;
                        InternalLog("Error Repo back online", ErrorLevel.Information);
                    }
                    if (_unAuthMessageLogged)
                    {
                        _unAuthMessageLogged = false;
                        InternalLog("Error Repo is Authenticated", ErrorLevel.Information);
                    }
                    
                    try
                    {
                        await _errorRepo?.LogError(new AddErrorLogDto(arg.Message, arg.ErrorLevel, arg.Exception));
                        OnMessageLoggedToApi?.Invoke(this, new MessageLoggedToApiEventArgs(arg.Message));
                        return true;
                    }
                    catch (Exception e)
                    {
                        var errorString = "Failed sending error message to API: " + String.Join(" : ", arg.Message, arg.SerializedException, arg.ErrorLevel);

                        // A non-connectivity failure is logged with the exception and message text
                        // and then dropped; a connectivity failure falls through to false whatever
                        // the message's age.
                        if (!OfflineRepoBaseHelpers.IsConnectivityException(e))
                        {
                            InternalLog("Removing queued error message due to processing error => \r\n" + ExceptionFormatter.CreateTorrimexExceptionString(e) + "\r\n" + errorString, ErrorLevel.Information);
                            return true;
                        }
                    }
                }
                else
                {
                    if (!_errorRepo.IsOnline)
                    {
                        if (!_offlineMessageLogged)
                        {
                            _offlineMessageLogged = true;
                            InternalLog("Can't log error, Error Repo is offline", ErrorLevel.Information);
                        }
                    }
                    else if (!_errorRepo.IsAuthenticated)
                    {
                        if (!_unAuthMessageLogged)
                        {
                            _unAuthMessageLogged = true;
                            InternalLog("Can't log error, Error Repo is not Authenticated", ErrorLevel.Information);
                        }
                    }

                    // Example: a message logged 25 hours ago while offline returns true and is
                    // given up; one logged 2 hours ago returns false.
                    if (DateTime.UtcNow - arg.UtcLogTime >= TimeSpan.FromDays(1))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        private bool ShouldLogErrorToApi(ErrorLevel level)
        {
            if (_logServiceConfig.LogErrorsToApi)
            {
                // Needs both the master switch and the level in the list; a null list forwards
                // nothing.
                return _logServiceConfig.ErrorLevelsToLogToApi?.Contains(level) ?? false;
            }

            return false;
        }
    }
}
