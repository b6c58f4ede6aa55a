/*
 * Logging API that writes messages and also wraps caller code, so that a thrown exception is
 * logged and swallowed instead of propagating. The wrappers without result signal failure through
 * a bool or default(T). The wrappers with result return an ILogResult that also carries the caught
 * exception. Every wrapper takes its message either as a fixed string or as a Func<string>.
 * Disposal is part of the contract through IDisposable.
 */
using System;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Model;

namespace Melvetor.Squid.Logging.Contract
{
    public interface ILogService : IDisposable
    {
        /// <summary>
        /// Returns the <value>LogFilePath</value> where the log is currently being written to.
        /// </summary>
        string GetLogFilePath();

        /// <summary>
        /// Switches echoing of logged lines to the console on or off.
        /// </summary>
        void LogToConsole(bool enable);

        string LogMessage(string message, ErrorLevel level = ErrorLevel.Info, Exception? exception = null);

        /// <summary>
        /// Same inputs as LogMessage, except that the level has no default.
        /// </summary>
        string LogMessageToFile(string message, ErrorLevel level, Exception? e = null);

        #region Log But Swallow Exception Without Result

        /// <summary>
        /// In MelvetorLogService these return true, or the function's value, on success, and false
        /// or default(T) after logging a caught exception.
        /// </summary>
        bool LogIfError(Action action, string message, ErrorLevel errorLevel = ErrorLevel.Error);
        bool LogIfError(Action action, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error);
        T LogIfError<T>(Func<T> func, string message, ErrorLevel errorLevel = ErrorLevel.Error);
        T LogIfError<T>(Func<T> func, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error);
        Task<T> LogIfErrorAsync<T>(Func<Task<T>> func, string message, ErrorLevel errorLevel = ErrorLevel.Error);
        Task<T> LogIfErrorAsync<T>(Func<Task<T>> func, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error);

        #endregion

        #region Log But Swallow Exception With Result

        /// <summary>
        /// These report HadError and the exception apart from the value, so a default result can be
        /// told apart from a failure.
        /// </summary>
        ILogResult<bool> LogIfErrorWithResult(Action action, string message, ErrorLevel errorLevel = ErrorLevel.Error);
        ILogResult<bool> LogIfErrorWithResult(Action action, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error);
        ILogResult<T> LogIfErrorWithResult<T>(Func<T> func, string message, ErrorLevel errorLevel = ErrorLevel.Error);
        ILogResult<T> LogIfErrorWithResult<T>(Func<T> func, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error);
        Task<ILogResult<bool>> LogIfErrorWithResultAsync(Func<Task> action, string message, ErrorLevel errorLevel = ErrorLevel.Error);
        Task<ILogResult<bool>> LogIfErrorWithResultAsync(Func<Task> action, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error);
        Task<ILogResult<T>> LogIfErrorWithResultAsync<T>(Func<Task<T>> func, string message, ErrorLevel errorLevel = ErrorLevel.Error);
        Task<ILogResult<T>> LogIfErrorWithResultAsync<T>(Func<Task<T>> func, Func<string> messageFunc, ErrorLevel errorLevel = ErrorLevel.Error);

        #endregion


    }
}
