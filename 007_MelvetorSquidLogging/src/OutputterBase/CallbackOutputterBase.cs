/*
 * Base for outputters that forward each logged entry to an optional async callback and keep
 * retrying until the callback accepts it. The base LogMessage only echoes to the console when the
 * config asks for it, and queues a LoggedErrorMessage when a callback is set. It does not call
 * WriteDirectToLog, which subclasses implement for immediate writes. A background processor,
 * started by the first queued entry, offers the next entry to the callback and removes it on true.
 * On false it logs the refusal and pauses ten seconds before trying again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Collections;
using Melvetor.Squid.Lite.Utilities;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Model;

namespace Melvetor.Squid.Logging.OutputterBase
{
    public abstract class CallbackOutputterBase : ILogOuttputer, IDisposable
    {
        protected IBaseLogOutputterConfig _outputterConfig;

        #region Properties

        public abstract string GetLogFilePath();
        public abstract string GetLogFileName();
        /// <summary>
        /// The subclass's immediate write, used for status lines from the processor and from
        /// MelvetorLogService.InternalLog, none of which pass through the callback queue.
        /// </summary>
        public abstract void WriteDirectToLog(string message, ErrorLevel level);
        public abstract string FormatExceptionString(Exception e);

        public bool VerboseLoggingEnabled => _outputterConfig?.VerboseLoggingEnabled ?? false;

        #region Queued Error Message Resources

        private Task _internalMessageProcessorTask;
        private CancellationTokenSource _internalMessageProcessorCts;

        private SemaphoreSlim _threadLocker = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Entries wait here until the callback returns true for them.
        /// </summary>
        private BlockingQueue<LoggedErrorMessage> _errorQueue = new BlockingQueue<LoggedErrorMessage>();
        /// <summary>
        /// Signals the end of the loop, because the stored task does not track when the loop
        /// actually ends.
        /// </summary>
        private ManualResetEventSlim _killQueuedErrorMessageProcessorThreadSyncroniser = new ManualResetEventSlim(false);

        #endregion

        #endregion

        #region Constructor

        public CallbackOutputterBase(IBaseLogOutputterConfig outputterConfig)
        {
            _outputterConfig = outputterConfig;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Echoes and queues, then returns the same formatted line, which is built twice when
        /// echoing. An entry is queued only if OnMessageLoggedCallback is set at this moment.
        /// </summary>
        public virtual string LogMessage(string message, ErrorLevel level, Exception e = null)
        {
            if (_outputterConfig.LogToConsole)
            {
                Console.WriteLine(GetFormattedLogString(message, level, e));
            }


            QueueErrorMessage(message, level, e);

            return GetFormattedLogString(message, level, e);
        }

        /// <summary>
        /// Example: level Error, message "save failed" and exception e give "Error: save
        /// failed\r\n" followed by FormatExceptionString(e). With no exception the result is just
        /// "Error: save failed".
        /// </summary>
        protected string GetFormattedLogString(string message, ErrorLevel level, Exception e = null)
        {
            var logString = level + ": " + message + (e != null ? "\r\n" + FormatExceptionString(e) : "");

            return logString;
        }

        /// <summary>
        /// Entries logged while this is null are never queued. If it becomes null while entries are
        /// queued, the processor removes them without delivering them.
        /// </summary>
        public Func<LoggedErrorMessage, Task<bool>> OnMessageLoggedCallback { get; set; }

        public bool HasQueuedCallbackLogs => (_errorQueue?.Count() ?? 0) > 0;

        #region Error Message Processing Queue

        /// <summary>
        /// This method is async void and is invoked without await inside Task.Run. The Task.Run
        /// task therefore completes at the first await that does not finish synchronously, and only
        /// the reset event marks the real end of the loop.
        /// </summary>
        private async void QueuedErrorMessageProcessor()
        {
            TryWriteDirectToLog("Starting QueuedErrorMessageProcessor thread", ErrorLevel.Debug);

            while (_internalMessageProcessorCts != null && !_internalMessageProcessorCts.IsCancellationRequested)
            {
                try
                {
                    #region Process Queue Items

                    // The entry is not removed here. It leaves the queue only through Remove after
                    // a successful callback, or when no callback is set.
                    var queuedMessage = _errorQueue.PeekData(_internalMessageProcessorCts.Token, 100);

                    // Checked again after the wait so that a cancelled processor does not deliver
                    // an entry.
                    if (!_internalMessageProcessorCts.IsCancellationRequested)
                    {
                        //If we have a callback process that and check success, if successful, then remove the item and process the next
                        //else return the message to the queue and wait to process it again.
                        if (OnMessageLoggedCallback != null)
                        {
                            // If the callback throws, the catch below logs a Warning, the entry
                            // stays queued, and the loop asks again without the ten-second pause.
                            bool result = await OnMessageLoggedCallback?.Invoke(queuedMessage);

                            if (result)
                            {
                                _errorQueue.Remove(queuedMessage);
                            }
                            else
                            {
                                // Counts refused deliveries, and the serialized exception is
                                // logged only on the first. Example: the first refusal takes
                                // SendCount from 0 to 1 and includes the Exception line; the
                                // second takes it to 2 and omits that line.
                                queuedMessage.SendCount++;

                                var failureMessage = "Callback failed to process logged message => \r\n" +
                                                     $"Message: {queuedMessage.Message}\r\n" +
                                                     (queuedMessage.SendCount <= 1
                                                         ? $"Exception: {queuedMessage.SerializedException}\r\n"
                                                         : "") +
                                                     $"Error Level: {queuedMessage.ErrorLevel}\r\n" +
                                                     $"Callback Count: {queuedMessage.SendCount}\r\n";

                                TryWriteDirectToLog(failureMessage, ErrorLevel.Info);

                                //sleep for 10 seconds and let the cpu rest, if a filter condition has failed to process, we dont want to send again
                                await Task.Delay(10000);

                                // Restarts the loop with the entry still queued; the while check
                                // is where a cancellation during the pause is noticed.
                                continue;
                            }
                        }
                        else
                        {
                            //Else there is no callback remove it, this should never happen.
                            _errorQueue.Remove(queuedMessage);
                        }
                    }

                    #endregion
                }
                catch (ThreadAbortException e)
                {
                    TryWriteDirectToLog("QueuedErrorMessageProcessor thread aborted", ErrorLevel.Debug);
                }
                catch (Exception e)
                {
                    if (e is OperationCanceledException || e is TaskCanceledException)
                    {
                    }
                    else
                    {
                        TryWriteDirectToLog("QueuedErrorMessageProcessor error processing callback, Exception: " + FormatExceptionString(e), ErrorLevel.Warning);
                    }
                }
            }

            // Clearing the field lets StartQueuedErrorMessageProcessorThread launch a new
            // processor on the next queued entry.
            _internalMessageProcessorTask = null;

            _killQueuedErrorMessageProcessorThreadSyncroniser.Set();

            TryWriteDirectToLog("Exiting QueuedErrorMessageProcessor thread", ErrorLevel.Debug);
        }

        /// <summary>
        /// Swallows any exception from the subclass write, so a failing log target cannot end the
        /// processor loop.
        /// </summary>
        private void TryWriteDirectToLog(string message, ErrorLevel level)
        {
            try
            {
                WriteDirectToLog(message, level);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Under the semaphore, and only when no task is recorded, a fresh token source is created
        /// and the processor is started on the thread pool. The empty catch lets Release run even
        /// if starting throws.
        /// </summary>
        private void StartQueuedErrorMessageProcessorThread()
        {
            _threadLocker.Wait();

            try
            {
                if (_internalMessageProcessorTask == null)
                {
                    _internalMessageProcessorCts?.Cancel();

                    _internalMessageProcessorCts = new CancellationTokenSource();

                    _internalMessageProcessorTask = Task.Run(() =>
                    {
                        QueuedErrorMessageProcessor();
                    });
                }
            }
            catch (Exception e)
            {
            }

            _threadLocker.Release();
        }

        /// <summary>
        /// Cancels the token and then waits up to 5000 ms for the exit signal while holding the
        /// semaphore. The ten-second Task.Delay after a refused entry does not observe the token,
        /// so a processor in that pause makes the wait time out and log at Info.
        /// </summary>
        private void KillQueuedErrorMessageProcessorThread()
        {
            _threadLocker.Wait();

            if (_internalMessageProcessorTask != null)
            {
                WriteDirectToLog("Killing QueuedErrorMessageProcessor thread", ErrorLevel.Debug);

                // Reset comes before Cancel so that only this exit's signal ends the wait.
                _killQueuedErrorMessageProcessorThreadSyncroniser.Reset();

                _internalMessageProcessorCts.Cancel();

                if (_internalMessageProcessorTask != null && !_killQueuedErrorMessageProcessorThreadSyncroniser.Wait(5000))
                {
                    WriteDirectToLog("Timeout out waiting for the InternalMessageProcessorTask to die", ErrorLevel.Info);
                }
            }

            _threadLocker.Release();
        }

        /// <summary>
        /// Creates the entry, timestamped now, and starts the processor if needed. A failure in
        /// either step is written directly at Info, with the message, exception and level joined by
        /// " : ".
        /// </summary>
        private void QueueErrorMessage(string message, ErrorLevel level, Exception e = null)
        {
            if (OnMessageLoggedCallback != null)
            {
                try
                {
                    _errorQueue.Add(new LoggedErrorMessage(message, level, e));

                    StartQueuedErrorMessageProcessorThread();
                }
                catch (Exception internalE)
                {
                    WriteDirectToLog($"Error queueing log message: {string.Join(" : ", new object[] { message, e, level })} => Queuing error: {internalE}", ErrorLevel.Info);
                }
            }
        }

        #endregion

        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// isDisposed makes repeat calls no-ops, and entries still queued are left undelivered.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    KillQueuedErrorMessageProcessorThread();
                }

                isDisposed = true;
            }
        }

        private bool isDisposed;
        #endregion

    }
}
