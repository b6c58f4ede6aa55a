/*
 * Wraps one BarTender Engine: the constructor starts it on a background task, and each document
 * operation first waits for that start and swaps in a fresh, started engine if the current one is
 * no longer alive. Document operations catch failures and return null or nothing instead of
 * throwing. Disposal, explicit or from the finalizer, stops the engine with a bounded wait and
 * then disposes it.
 */
using Torrimex.Print.PrinterApi.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Seagull.BarTender.Print;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class BtPrintEngine : IPrintEngine, IDisposable
    {
        private Engine _bartenderEngine;
        private readonly ILogService _logService;
        private bool disposedValue;
        private readonly Task _startTask;

        /// <summary>
        /// A failure creating the Engine is only logged, not thrown, leaving the start task unset.
        /// </summary>
        public BtPrintEngine(ILogService logService)
        {
            _logService = logService;
            try
            {
                _bartenderEngine = new Engine();
                _startTask = Task.Run(() => StartEngine());
            }
            catch (Exception ex)
            {
                _logService.LogMessage("BtPrintEngine: Error in BtPrintEngine ctor", ErrorLevel.Warn, ex);
            }
        }
        /// <summary>
        /// Rethrows after logging, so a failure faults the constructor's start task or propagates
        /// out of EnsureEngineAlive.
        /// </summary>
        public void StartEngine()
        {
            try
            {
                _bartenderEngine.Start();
            }
            catch (Exception ex)
            {
                _logService.LogMessage("BtPrintEngine: Error in StartEngine", ErrorLevel.Warn, ex);
                throw;
            }
        }

        /// <summary>
        /// Blocks until the initial start has finished, ignoring its failure, then checks IsAlive;
        /// a dead engine is replaced before the old one is disposed, and the new one is started
        /// synchronously, so a failed restart throws to the caller.
        /// </summary>
        private void EnsureEngineAlive()
        {
            try
            {
                _startTask?.Wait();
            }
            catch (AggregateException)
            {
                // Start failures are logged inside StartEngine.
            }
            if (!_bartenderEngine.IsAlive)
            {
                var oldEngine = _bartenderEngine;
                _bartenderEngine = new Engine();
                try
                {
                    oldEngine.Dispose();
                }
                catch (Exception ex)
                {
                    _logService.LogMessage("BtPrintEngine: Error disposing old engine", ErrorLevel.Warn, ex);
                }
                StartEngine();
            }
        }

        /// <summary>
        /// Engine.Stop runs on a pool thread with a 5000 ms timeout and saves changes; the caller
        /// waits up to 6000 ms for its signal and then returns whether or not it came.
        /// </summary>
        public void StopEngine()
        {

            ManualResetEvent killWaiter = new ManualResetEvent(false);
            var cancellationTokenSource = new CancellationTokenSource();
            _ = Task.Run(() =>
            {
                try
                {
                    _bartenderEngine.Stop(SaveOptions.SaveChanges, 5000);
                    killWaiter.Set();
                }
                catch (Exception ex)
                {
                    _logService.LogMessage("BtPrintEngine: Error in StopEngine", ErrorLevel.Warn, ex);
                }
            }, cancellationTokenSource.Token);

            if (!killWaiter.WaitOne(6000))
            {
                // The lambda does not observe the token, so cancelling only matters if the stop
                // task has not begun running.
                cancellationTokenSource.Cancel();
            }
        }


        /// <summary>
        /// Renders the template to a PNG at 96 dpi and 16-bit colour depth, overwriting filePath,
        /// then closes the document saving changes; any failure is logged and swallowed, so the
        /// file may not be written.
        /// </summary>
        public void SavePrintImageToFile(string templatePath, string filePath)
        {
            try
            {
                EnsureEngineAlive();
                var labelFormatDocument = _bartenderEngine.Documents.Open(templatePath);
                labelFormatDocument.ExportImageToFile(filePath, ImageType.PNG, ColorDepth.ColorDepth16bit, new Resolution(96), OverwriteOptions.Overwrite);
                _bartenderEngine.Documents.Close(templatePath, SaveOptions.SaveChanges);
            }
            catch (Exception ex)
            {
                _logService.LogMessage("BtPrintEngine: Error in SavePrintImageToFile", ErrorLevel.Warn, ex);
            }
        }

        public void CloseTemplateDocument(object document)
        {
            try
            {
                // Closes by the document's file name; a non-LabelFormatDocument argument fails the
                // cast and is logged like any other error.
                _bartenderEngine.Documents.Close(((LabelFormatDocument)document).FileName, SaveOptions.SaveChanges);
            }
            catch (Exception ex)
            {
                _logService.LogMessage("BtPrintEngine: Error in CloseTemplateDocument", ErrorLevel.Warn, ex);
            }
        }

        public object OpenTemplateDocument(string templatePath)
        {
            try
            {
                EnsureEngineAlive();
                return _bartenderEngine.Documents.Open(templatePath);
            }
            catch (Exception ex)
            {
                _logService.LogMessage("BtPrintEngine: Error in OpenTemplateDocument", ErrorLevel.Warn, ex);
                return null;
            }
        }

        /// <summary>
        /// Opens the template bound to the given printer; unlike the single-argument overload,
        /// failures return null without being logged.
        /// </summary>
        public object OpenTemplateDocument(string templatePath, string printer)
        {
            try
            {
                EnsureEngineAlive();
                return _bartenderEngine.Documents.Open(templatePath, printer);
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        #region IDisposable Support

        /// <summary>
        /// Runs the same steps whether called from Dispose or the finalizer, and the flag turns
        /// every call after the first into a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                StopEngine();                
                try
                {
                    _bartenderEngine?.Dispose();
                }
                catch (Exception ex)
                {
                    _logService.LogMessage("BtPrintEngine: Error in Dispose", ErrorLevel.Warn, ex);
                }

                disposedValue = true;
            }
        }

        ~BtPrintEngine()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
