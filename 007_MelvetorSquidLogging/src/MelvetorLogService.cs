/*
 * Asynchronous front end for an ILogOuttputer. LogMessage formats and returns the log line at
 * once, can echo it to the console, and pushes a LoggedErrorMessage onto a blocking queue. A
 * single background task, started lazily by log calls, drains that queue into the outputter on a
 * pool thread. The LogIfError family runs caller code, logs any caught exception through
 * LogMessage, and reports failure instead of rethrowing. A semaphore serialises starting and
 * stopping the task. Dispose stops the task, waiting up to five seconds, and then disposes the
 * outputter when it is a CallbackOutputterBase.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Model;
using Melvetor.Squid.Logging.OutputterBase;

namespace Melvetor.Squid.Logging
{
    public class MelvetorLogService : ILogService
    {
        /// <summary>
        /// Every calling thread adds to this queue and the one processor task takes from it. The
        /// default BlockingCollection is backed by a ConcurrentQueue, so entries are written in the
        /// order they were added.
        /// </summary>
        private BlockingCollection<LoggedErrorMessage> _logQueue = new BlockingCollection<LoggedErrorMessage>();

        protected ILogOuttputer _logOutputter;
        /// <summary>
        /// Non-null only when the outputter derives from CallbackOutputterBase; it enables direct
        /// writes for internal status lines, the verbose flag, and disposal of the outputter.
        /// </summary>
        protected CallbackOutputterBase? _baseOutputter = null;
        /// <summary>
        /// Echo happens on the caller's thread and stays off until LogToConsole(true) is called.
        /// </summary>
        protected bool _writeToConsole = false;

        public bool VerboseLoggingEnabled => _baseOutputter?.VerboseLoggingEnabled ?? false;

        #region private logging resources

        /// <summary>
        /// Null means no processor is running. StartProcessor fills it and QueuedLogProcessor
        /// clears it on exit, so the next log call starts a fresh one.
        /// </summary>
        private Task _queuedLogProcessorTask;
        private CancellationTokenSource _queuedLogProcessorCts;
        /// <summary>
        /// One-slot semaphore so that only one caller at a time checks and replaces the task and
        /// its token source.
        /// </summary>
        private SemaphoreSlim _threadLocker = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Set by the processor as its loop exits; KillQueuedLogProcessorThread resets it and then
        /// waits on it.
        /// </summary>
        private ManualResetEventSlim _killQueuedLogProcessorThreadSyncroniser = new ManualResetEventSlim(false);
        #endregion

        public MelvetorLogService(ILogOuttputer logOutputter)
        {
            _logOutputter = logOutputter;

            // The as-cast leaves _baseOutputter null for any other outputter, and InternalLog then
            // falls back to the outputter's LogMessage.
            _baseOutputter = logOutputter as CallbackOutputterBase;
        }

        /// <summary>
        /// Writes the processor's own status lines without going through _logQueue, so they never
        /// wait behind or feed back into the queue being drained. WriteDirectToLog also skips the
        /// console echo and callback queueing that CallbackOutputterBase.LogMessage adds.
        /// </summary>
        protected void InternalLog(string message, ErrorLevel level)
        {
            if (_baseOutputter != null)
            {
                _baseOutputter.WriteDirectToLog(message, level);
            }
            else
            {
                _logOutputter.LogMessage(message, level);
            }
        }

        #region Log But Swallow Exception Without Result

        /// <summary>
        /// Any exception from the action is caught, logged with message at errorLevel, and turned
        /// into false rather than rethrown.
        /// </summary>
        public virtual bool LogIfError(Action action, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                action();

                return true;
            }
            catch (Exception e)
            {
                LogMessage(message, errorLevel, e);
            }

            return false;
        }

        /// <summary>
        /// messageFunc runs only inside the catch, so building the message costs nothing on
        /// success; an exception thrown by messageFunc itself escapes to the caller.
        /// </summary>
        public virtual bool LogIfError(Action action, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                action();

                return true;
            }
            catch (Exception e)
            {
                LogMessage(messageFunc(), errorLevel, e);
            }

            return false;
        }

        /// <summary>
        /// Failure returns default(T), which is null for reference types and 0 for numbers, and
        /// cannot be told apart from a function that legitimately returned that value.
        /// </summary>
        public virtual T LogIfError<T>(Func<T> func, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                LogMessage(message, errorLevel, e);
            }

            return default(T);
        }

        public virtual T LogIfError<T>(Func<T> func, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                LogMessage(messageFunc(), errorLevel, e);
            }

            return default(T);
        }

        /// <summary>
        /// The await sits inside the try, so a synchronous throw from func, a faulted task and a
        /// cancelled task are all caught here.
        /// </summary>
        public virtual async Task<T> LogIfErrorAsync<T>(Func<Task<T>> func, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                return await func();
            }
            catch (Exception e)
            {
                LogMessage(message, errorLevel, e);
            }

            return default(T);
        }

        public virtual async Task<T> LogIfErrorAsync<T>(Func<Task<T>> func, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                return await func();
            }
            catch (Exception e)
            {
                LogMessage(messageFunc(), errorLevel, e);
            }

            return default(T);
        }

        #endregion

        #region Log But Swallow Exception With Result

        /// <summary>
        /// Success yields LogResult(true) with HadError false. Failure logs and yields ReturnValue
        /// false, HadError true and the caught exception.
        /// </summary>
        public virtual ILogResult<bool> LogIfErrorWithResult(Action action, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                action();

                return new LogResult<bool>(true);
            }
            catch (Exception e)
            {
                LogMessage(message, errorLevel, e);

                return new LogResult<bool>(false, true, e);
            }
        }

        public virtual ILogResult<bool> LogIfErrorWithResult(Action action, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                action();

                return new LogResult<bool>(true);
            }
            catch (Exception e)
            {
                LogMessage(messageFunc(), errorLevel, e);

                return new LogResult<bool>(false, true, e);
            }
        }

        /// <summary>
        /// On failure ReturnValue is default(T) but HadError is true, and that flag is what
        /// separates it from a real default result.
        /// </summary>
        public virtual ILogResult<T> LogIfErrorWithResult<T>(Func<T> func, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                return new LogResult<T>(func());
            }
            catch (Exception e)
            {
                LogMessage(message, errorLevel, e);

                return new LogResult<T>(default(T), true, e);
            }
        }

        public virtual ILogResult<T> LogIfErrorWithResult<T>(Func<T> func, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                return new LogResult<T>(func());
            }
            catch (Exception e)
            {
                LogMessage(messageFunc(), errorLevel, e);

                return new LogResult<T>(default(T), true, e);
            }
        }

        /// <summary>
        /// Unlike the synchronous wrappers, these async result forms are not virtual, so a subclass
        /// can't override them.
        /// </summary>
        public async Task<ILogResult<bool>> LogIfErrorWithResultAsync(Func<Task> action, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                await action();

                return new LogResult<bool>(true);
            }
            catch (Exception e)
            {
                LogMessage(message, errorLevel, e);

                return new LogResult<bool>(false, true, e);
            }
        }

        public async Task<ILogResult<bool>> LogIfErrorWithResultAsync(Func<Task> action, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                await action();

                return new LogResult<bool>(true);
            }
            catch (Exception e)
            {
                LogMessage(messageFunc(), errorLevel, e);

                return new LogResult<bool>(false, true, e);
            }
        }

        public async Task<ILogResult<T>> LogIfErrorWithResultAsync<T>(Func<Task<T>> func, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                return new LogResult<T>(await func());
            }
            catch (Exception e)
            {
                LogMessage(message, errorLevel, e);

                return new LogResult<T>(default(T), true, e);
            }
        }

        public async Task<ILogResult<T>> LogIfErrorWithResultAsync<T>(Func<Task<T>> func, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            try
            {
                return new LogResult<T>(await func());
            }
            catch (Exception e)
            {
                LogMessage(messageFunc(), errorLevel, e);

                return new LogResult<T>(default(T), true, e);
            }
        }

        #endregion

        /// <summary>
        /// The returned line is built immediately, while the outputter later receives the raw
        /// message, level and exception rather than this string. Example: level Warning, message
        /// "disk full" and no exception give "Warning: disk full". With an exception, the line
        /// gains "\r\n" plus the outputter's formatted exception. The level prints by its enum
        /// member name.
        /// </summary>
        public string LogMessage(string message, ErrorLevel level, Exception e = null)
        {
            // Runs on every log call and takes the semaphore each time, so a processor that has
            // exited is replaced here.
            StartProcessor();

            var logString = level + ": " + message + (e != null ? "\r\n" + _logOutputter.FormatExceptionString(e) : "");

            // UtcLogTime is stamped now, on the caller's thread, so it records when the call
            // happened rather than when the processor writes the entry.
            _logQueue.Add(new LoggedErrorMessage(message, level, e));

            if(_writeToConsole)
            {
                Console.WriteLine(logString);
            }

            return logString;
        }

        /// <summary>
        /// This flag is independent of the outputter config's LogToConsole. With both on, a
        /// CallbackOutputterBase outputter echoes the entry again when the processor hands it over.
        /// </summary>
        public void LogToConsole(bool enable)
        {
            this._writeToConsole = enable;
        }

        /// <summary>
        /// Follows the same path as LogMessage: the entry is queued and the processor writes it
        /// later.
        /// </summary>
        public string LogMessageToFile(string message, ErrorLevel level, Exception? e = null)
        {
            return LogMessage(message, level, e);
        }

        #region Helper Methods

        public string GetLogFilePath()
        {
            return _logOutputter.GetLogFilePath();
        }

        /// <summary>
        /// Under the semaphore, a new token source is created and QueuedLogProcessor is started on
        /// the thread pool, but only when no task is recorded. The empty catch means Release is
        /// reached even if starting throws.
        /// </summary>
        private void StartProcessor()
        {
            _threadLocker.Wait();

            try
            {
                if (_queuedLogProcessorTask == null)
                {
                    _queuedLogProcessorCts?.Cancel();

                    _queuedLogProcessorCts = new CancellationTokenSource();

                    // The task is stored while the semaphore is still held, so later callers see
                    // it and skip starting another.
                    _queuedLogProcessorTask = Task.Run(() =>
                    {
                        QueuedLogProcessor();
                    });
                }
            }
            catch (Exception e)
            {
            }

            _threadLocker.Release();
        }

        /// <summary>
        /// Loops until its token is cancelled, passing entries one by one to the outputter.
        /// Cancellation while the loop is blocked ends the enumeration with an
        /// OperationCanceledException, which is swallowed so that the while check can exit. Any
        /// other exception is logged as a Warning and the loop re-enters the enumeration. The entry
        /// that failed has already been taken from the queue and is not retried.
        /// </summary>
        private void QueuedLogProcessor()
        {
            InternalLog("Starting QueuedLogProcessor thread", ErrorLevel.Debug);

            while (_queuedLogProcessorCts != null && !_queuedLogProcessorCts.IsCancellationRequested)
            {
                try
                {
                    // Blocks while the queue is empty and removes each entry as it is yielded.
                    foreach (var message in _logQueue.GetConsumingEnumerable(_queuedLogProcessorCts.Token))
                    {
                        _logOutputter.LogMessage(message.Message, message.ErrorLevel, message.Exception);
                    }
                }
                catch (ThreadAbortException e)
                {
                    InternalLog("QueuedLogProcessor thread aborted", ErrorLevel.Debug);
                }
                catch (Exception e)
                {
                    if (e is OperationCanceledException || e is TaskCanceledException)
                    {
                    }
                    else
                    {
                        InternalLog("QueuedLogProcessor thread exception, Exception: " + _logOutputter.FormatExceptionString(e), ErrorLevel.Warning);
                    }
                }
            }

            // The field is cleared before the event is set, so when the kill wait returns the
            // field is already null and a later log call can start a new processor.
            _queuedLogProcessorTask = null;

            _killQueuedLogProcessorThreadSyncroniser.Set();

            InternalLog("Exiting QueuedLogProcessor thread", ErrorLevel.Debug);
        }

        /// <summary>
        /// The semaphore is held throughout, so a log call arriving meanwhile blocks in
        /// StartProcessor until the processor stops or the 5000 ms wait times out. A timeout is
        /// logged at Info and the method returns anyway. Entries still queued when cancellation
        /// lands stay in _logQueue.
        /// </summary>
        private void KillQueuedLogProcessorThread()
        {
            _threadLocker.Wait();

            if (_queuedLogProcessorTask != null)
            {
                InternalLog("Killing QueuedErrorMessageProcessor thread", ErrorLevel.Debug);

                // Reset comes before Cancel so the wait sees this exit's signal and not one left
                // set by an earlier processor.
                _killQueuedLogProcessorThreadSyncroniser.Reset();

                _queuedLogProcessorCts.Cancel();

                if (_queuedLogProcessorTask != null && !_killQueuedLogProcessorThreadSyncroniser.Wait(5000))
                {
                    InternalLog("Timeout out waiting for the InternalMessageProcessorTask to die", ErrorLevel.Info);
                }
            }

            _threadLocker.Release();
        }

        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// isDisposed makes repeat calls no-ops. The processor is stopped first, and then the
        /// outputter is disposed, but only when it is a CallbackOutputterBase.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    KillQueuedLogProcessorThread();

                    if (_baseOutputter != null)
                    {
                        _baseOutputter.Dispose();
                    }
                }

                isDisposed = true;
            }
        }

        private bool isDisposed;
        #endregion

    }
}
