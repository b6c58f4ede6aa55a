/*
 * Simulates a printer without hardware. SendPrintJob keeps only the latest format and job name and
 * increments a buffered-job count under a lock. A one-shot timer callback drains one buffered job
 * per tick: it writes the format to a text file, reports success through OnPrintJobUpdated, and
 * then re-arms itself after a random delay. Status polls always report a connected, online,
 * error-free printer. Disconnect stops the timer at once when nothing is buffered; otherwise it
 * only sets a flag, and the callback stops the timer after the last job drains.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Logging.Contract;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Printers
{
    public class MockPrinter : TorrimexPrinterBase, ITorrimexPrinter
    {
        /// <summary>
        /// Guards _bufferCount, _stopPrinting, _currFormat, _currentJobNamePair and _timer, which
        /// SendPrintJob, the timer callback, Connect and Disconnect all touch from different
        /// threads.
        /// </summary>
        private readonly object _locker = new object();
        private Timer _timer;
        private readonly Random _r = new Random();
        private readonly string _outputPath;
        /// <summary>
        /// Number of jobs accepted but not yet written. Only the most recent format and job name
        /// are stored, so every tick writes the data of the latest job sent.
        /// </summary>
        private int _bufferCount;
        private bool _stopPrinting;
        private string _currFormat;

        /// <summary>
        /// SimulatePrint drains only while the buffered count is between 1 and this value. At 3 or
        /// more, a tick writes nothing.
        /// </summary>
        public int MaxQueueSize => 2;
        public int MaxCommsRetryCount => 5;
        protected override int _activeMonitoringInterval => 250;
        protected override int _standbyMonitoringInterval => 2000;

        public MockPrinter(string name, ILogService logger) : base(name, logger)
        {
            _outputPath = @"C:\MockPrinter";
        }

        public override void Connect()
        {
            base.Connect();
            lock (_locker)
            {
                _stopPrinting = false;
                if (_timer == null)
                {
                    // First tick comes after 200 ms. The period is Infinite, so the timer fires
                    // once and SimulatePrint re-arms it.
                    _timer = new Timer(SimulatePrint, null, 200, Timeout.Infinite);
                }
            }
        }

        public override void Disconnect()
        {
            base.Disconnect();
            lock (_locker)
            {
                // With nothing buffered, the timer stops now. Otherwise the flag lets
                // SimulatePrint finish the buffered jobs and then stop the timer itself.
                if (_bufferCount == 0)
                {
                    InternalDisconnect();
                }
                else
                {
                    _stopPrinting = true;
                }
            }
        }

        public void EmptySpool()
        {

        }

        protected override void MonitorPrinterStatus()
        {
            // Every poll reports Connected, so the base class's connected check in
            // PrintQueuedFormattedLabel always passes for this printer.
            PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online, TorrimexPrinterFunctionalStatus.No_Errors);
        }

        private void InternalDisconnect()
        {
            // The timer is disarmed before it is disposed. Setting it to null lets a later Connect
            // create a fresh one.
            _timer?.Change(Timeout.Infinite, Timeout.Infinite);
            _timer?.Dispose();
            _timer = null;
        }
        
        private void SimulatePrint(object state)
        {
            lock (_locker)
            {
                // For example, a count of 1 drops to 0, and one file named after InternalJobName
                // with a .txt extension is written to the fixed output folder.
                if (_bufferCount > 0 && _bufferCount <= MaxQueueSize)
                {
                    _bufferCount--;
                    if (!Directory.Exists(_outputPath))
                    {
                        Directory.CreateDirectory(_outputPath);
                    }
                    File.WriteAllText(Path.Combine(_outputPath, _currentJobNamePair.InternalJobName + ".txt"), _currFormat);
                    _logger.LogMessage("Sending successfull print message, JobName: " + _currentJobNamePair.InternalJobName);
                    // A successful update makes the base class remove the matching queued job and
                    // raise PrintJobUpdateEvent.
                    OnPrintJobUpdated(new PrintJobUpdateEventArgs(_currentJobNamePair.JobName, _currentJobNamePair.InternalJobName, true));
                }
                if (_stopPrinting && _bufferCount == 0)
                {
                    InternalDisconnect();
                }
                else
                {
                    // Re-arms as one-shot with a random delay of 1000 to 2499 ms, because
                    // Random.Next excludes the upper bound.
                    _timer?.Change(_r.Next(1000, 2500), Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Always reports acceptance after a 10 ms delay. The base spooler then marks the job as
        /// sent, and completion comes later from SimulatePrint.
        /// </summary>
        protected override async Task<bool> SendPrintJob(string format, TorrimexPrintJobNamePair jobName)
        {
            lock (_locker)
            {
                _currentJobNamePair = jobName;
                _currFormat = format;
                _bufferCount++;
            }
            await Task.Delay(10);
            return true;
        }
    }
}
