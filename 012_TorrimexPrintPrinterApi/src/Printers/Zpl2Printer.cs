/*
 * Sends ZPL label jobs to a printer either over a raw TCP socket or through the local print
 * spooler, chosen by the comms type in its settings. Status probes and job sends each hold the
 * shared _printerLock for their whole run, so on one instance they do not overlap. SendPrintJob
 * writes the job, waits for it to finish, then raises a job update event. Over TCP it polls the
 * printer with ~HS on the same connection; through the spooler it watches the job id until it
 * leaves the queue. EmptySpool sends a lone ~JA, the ZPL cancel-all command, outside the lock.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Threading;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.PrinterApi.Printers
{
    public class Zpl2Printer : TorrimexPrinterBase, ITorrimexPrinter
    {
        private readonly PrinterSettingModel _printerSettings;
        private string _ipAddress;
        private int _tcpPort;
        /// <summary>
        /// Confirmation waits 1 s before its first check, then checks every 500 ms for at most 30
        /// s.
        /// </summary>
        private const int PrintConfirmTimeoutMs = 30000;
        private const int PrintConfirmPollMs = 500;
        private const int PrintStartDelayMs = 1000;
        public int MaxQueueSize => 10;
        public int MaxCommsRetryCount => 3;
        protected override int _activeMonitoringInterval => 250;
        protected override int _standbyMonitoringInterval => 2000;

        private readonly ThreadLocker _printerLock = new ThreadLocker();

        /// <summary>
        /// The host and port are parsed only for network printers; USB printers are addressed
        /// through the spooler by the settings' Name.
        /// </summary>
        public Zpl2Printer(PrinterSettingModel settings, ILogService logger) : base(settings.Name, logger)
        {
            _printerSettings = settings;
            _logger.LogMessage($"Constructing Zpl2Printer: {_printerSettings.Name}, {GetHashCode()}");

            if (_printerSettings.PrinterCommsType == PrinterCommsType.Network)
            {
                ParseNetworkSettings();
            }
        }

        /// <summary>
        /// A string of the form host:6101 gives that host and port 6101. One with no colon, more
        /// than one colon, or a non-numeric port is used whole as the host with port 9100, and a
        /// null string leaves the host null.
        /// </summary>
        private void ParseNetworkSettings()
        {
            try
            {
                var parts = _printerSettings.PortConnectionString?.Split(':');
                if (parts != null && parts.Length == 2 && int.TryParse(parts[1], out var port))
                {
                    _ipAddress = parts[0];
                    _tcpPort = port;
                }
                else
                {
                    _ipAddress = _printerSettings.PortConnectionString;
                    _tcpPort = 9100;
                }
            }
            catch (System.Exception ex)
            {
                _logger.LogMessage("Error parsing Zpl2Printer network settings", ErrorLevel.Error, ex);
            }
        }

        /// <summary>
        /// Takes one status reading synchronously before the base class's Connect runs.
        /// </summary>
        public override void Connect()
        {
            MonitorPrinterStatus();
            base.Connect();
        }

        public override void Disconnect()
        {
            base.Disconnect();
        }

        /// <summary>
        /// Network failures are logged inside SendZplCommand; spooler failures propagate from it
        /// and are caught here, so both end as warnings in the log.
        /// </summary>
        public void EmptySpool()
        {
            try
            {
                SendZplCommand("~JA"); 
            }
            catch (System.Exception ex)
            {
                _logger.LogMessage("Error emptying Zpl2Printer spool", ErrorLevel.Warning, ex);
            }
        }

        /// <summary>
        /// The network probe catches its own exceptions, so an exception reaching here comes from
        /// elsewhere, such as the USB check, and sets the error status.
        /// </summary>
        protected override void MonitorPrinterStatus()
        {
            try
            {
                switch (_printerSettings.PrinterCommsType)
                {
                    case PrinterCommsType.Network:
                        MonitorNetworkStatus();
                        break;
                    case PrinterCommsType.Usb:
                        MonitorUsbStatus();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                _logger.LogMessage("Error monitoring Zpl2Printer status", ErrorLevel.Warning, ex);
                PrinterStatus.UpdateStatus(
                    TorrimexPrinterComStatus.Error,
                    TorrimexPrinterOperationalStatus.Offline_Error,
                    TorrimexPrinterFunctionalStatus.Comms_Error);
            }
        }

        private void MonitorNetworkStatus()
        {
            _printerLock.Wait();
            try
            {
                using (var tcpClient = new TcpClient())
                {
                    var connectTask = tcpClient.ConnectAsync(_ipAddress, _tcpPort);
                    // Only the TCP handshake is tested, with no status query. A connect that fails
                    // or takes over 2 s marks the printer offline, and a faulted connect throws
                    // from Wait into the catch below, which does the same.
                    if (connectTask.Wait(2000) && tcpClient.Connected)
                    {
                        PrinterStatus.UpdateStatus(
                            TorrimexPrinterComStatus.Connected,
                            TorrimexPrinterOperationalStatus.Online,
                            TorrimexPrinterFunctionalStatus.No_Errors);
                    }
                    else
                    {
                        PrinterStatus.UpdateStatus(
                            TorrimexPrinterComStatus.Disconnected,
                            TorrimexPrinterOperationalStatus.Offline,
                            TorrimexPrinterFunctionalStatus.No_Errors);
                    }
                }
            }
            catch
            {
                PrinterStatus.UpdateStatus(
                    TorrimexPrinterComStatus.Disconnected,
                    TorrimexPrinterOperationalStatus.Offline,
                    TorrimexPrinterFunctionalStatus.No_Errors);
            }
            finally
            {
                _printerLock.Release();
            }
        }

        private void MonitorUsbStatus()
        {
            _printerLock.Wait();
            try
            {
                // Online here reflects only what the spooler helper reports for the named printer;
                // any exception it throws is handled by MonitorPrinterStatus.
                if (RawPrinterHelper.IsPrinterPhysicallyOnline(_printerSettings.Name))
                {
                    PrinterStatus.UpdateStatus(
                        TorrimexPrinterComStatus.Connected,
                        TorrimexPrinterOperationalStatus.Online,
                        TorrimexPrinterFunctionalStatus.No_Errors);
                }
                else
                {
                    PrinterStatus.UpdateStatus(
                        TorrimexPrinterComStatus.Disconnected,
                        TorrimexPrinterOperationalStatus.Offline,
                        TorrimexPrinterFunctionalStatus.No_Errors);
                }
            }
            finally
            {
                _printerLock.Release();
            }
        }

        protected override async Task<bool> SendPrintJob(string format, TorrimexPrintJobNamePair jobNamePair)
        {
            // The lock is held across sending and confirmation, so a monitoring probe cannot open
            // its own connection while a job is in flight.
            await _printerLock.WaitAsync();
            try
            {
                _logger.LogMessage($"Zpl2Printer sending job: {jobNamePair.InternalJobName}");
                // Stored before sending so it names the job currently in flight.
                _currentJobNamePair = jobNamePair;

                bool success;
                if (_printerSettings.PrinterCommsType == PrinterCommsType.Network)
                {
                    success = await SendOverNetworkAsync(format);
                }
                else
                {
                    success = await SendOverUsbAsync(format);
                }

                _logger.LogMessage($"Zpl2Printer job {(success ? "sent" : "failed")}: {jobNamePair.InternalJobName}");
                // The update event fires once per call with the outcome, on both the normal and
                // the exception path.
                OnPrintJobUpdated(new PrintJobUpdateEventArgs(jobNamePair.JobName, jobNamePair.InternalJobName, success));
                return success;
            }
            catch (System.Exception ex)
            {
                _logger.LogMessage($"Zpl2Printer exception sending job: {jobNamePair.InternalJobName}", ErrorLevel.Error, ex);
                OnPrintJobUpdated(new PrintJobUpdateEventArgs(jobNamePair.JobName, jobNamePair.InternalJobName, false));
                return false;
            }
            finally
            {
                _printerLock.Release();
            }
        }

        private async Task<bool> SendOverNetworkAsync(string zplData)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    await client.ConnectAsync(_ipAddress, _tcpPort);
                    using (var stream = client.GetStream())
                    {
                        // The ZPL is sent as UTF-8 bytes, and the stream is kept open so the
                        // confirmation poll can use the same connection.
                        var data = Encoding.UTF8.GetBytes(zplData);
                        await stream.WriteAsync(data, 0, data.Length);
                        await stream.FlushAsync();

                        var confirmed = await WaitForPrintCompleteAsync(stream);
                        return confirmed;
                    }
                }
            }
            catch (System.Exception ex)
            {
                _logger.LogMessage($"Zpl2Printer TCP send error ({_ipAddress}:{_tcpPort})", ErrorLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// Every exit returns true: idle, no ~HS reply, a polling error that breaks the loop, and
        /// the 30 s timeout. The send therefore reports success once the write itself succeeded,
        /// and the poll only delays the result until the printer is idle or the wait ends.
        /// </summary>
        private async Task<bool> WaitForPrintCompleteAsync(NetworkStream stream)
        {
            await Task.Delay(PrintStartDelayMs);

            var deadline = System.DateTime.UtcNow.AddMilliseconds(PrintConfirmTimeoutMs);

            while (System.DateTime.UtcNow < deadline)
            {
                try
                {
                    var hsCommand = Encoding.UTF8.GetBytes("~HS");
                    await stream.WriteAsync(hsCommand, 0, hsCommand.Length);
                    await stream.FlushAsync();

                    var hsLines = await ReadHsResponseAsync(stream);
                    if (hsLines == null || hsLines.Length == 0)
                    {
                        _logger.LogMessage($"Zpl2Printer: no ~HS response from {_ipAddress}:{_tcpPort}, assuming print complete", ErrorLevel.Warning);
                        return true;
                    }

                    if (IsPrinterIdle(hsLines))
                    {
                        _logger.LogMessage($"Zpl2Printer: print confirmed idle ({_ipAddress}:{_tcpPort})", ErrorLevel.Info);
                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    _logger.LogMessage($"Zpl2Printer: error polling ~HS status ({_ipAddress}:{_tcpPort})", ErrorLevel.Warning, ex);
                    break;
                }

                await Task.Delay(PrintConfirmPollMs);
            }

            _logger.LogMessage($"Zpl2Printer: timed out waiting for print confirmation ({_ipAddress}:{_tcpPort})", ErrorLevel.Warning);
            return true;
        }

        /// <summary>
        /// Collects bytes until three newlines have arrived (the length of a ~HS reply) or 3 s
        /// pass, sleeping 50 ms whenever nothing is waiting. Lines are split on CR and LF and
        /// stripped of leading STX framing; null means nothing usable arrived.
        /// </summary>
        private async Task<string[]> ReadHsResponseAsync(NetworkStream stream)
        {
            var responseBuilder = new System.Text.StringBuilder();
            var buffer = new byte[256];
            var deadline = System.DateTime.UtcNow.AddMilliseconds(3000);

            while (System.DateTime.UtcNow < deadline)
            {
                if (stream.DataAvailable)
                {
                    var bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length);
                    if (bytesRead > 0)
                    {
                        responseBuilder.Append(Encoding.UTF8.GetString(buffer, 0, bytesRead));
                    }

                    // Newlines are counted over everything read so far, so a reply split across
                    // several reads still stops the loop at the third.
                    var lineCount = responseBuilder.ToString().Count(c => c == '\n');
                    if (lineCount >= 3) break;
                }
                else
                {
                    await Task.Delay(50);
                }
            }

            var lines = responseBuilder.ToString()
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.TrimStart('\x02'))
                .Where(l => l.Length > 0)
                .ToArray();
            return lines.Length != 0 ? lines : null;
        }

        /// <summary>
        /// Treats the printer as idle when no formats are waiting in the receive buffer (fifth
        /// field of the first status line) and no labels remain in the batch (ninth field of the
        /// second status line).
        /// </summary>
        private bool IsPrinterIdle(string[] hsLines)
        {
            // Too few lines or fields, or a field that isn't an integer, counts as busy so the
            // caller keeps polling.
            if (hsLines.Length < 2) return false;
            var firstLine = hsLines[0].Split(',');
            var secondLine = hsLines[1].Split(',');
            if (firstLine.Length < 5 || secondLine.Length < 9) return false;
            return int.TryParse(firstLine[4].Trim(), out var formats) && formats == 0
                && int.TryParse(secondLine[8].Trim(), out var labels) && labels == 0;
        }

        /// <summary>
        /// A job id of zero or less means the spooler did not accept the job; once it is accepted,
        /// the send counts as successful whether the queue empties or the wait times out.
        /// </summary>
        private async Task<bool> SendOverUsbAsync(string zplData)
        {
            try
            {
                int jobId = RawPrinterHelper.SendStringToPrinterGetJobId(_printerSettings.Name, zplData);
                if (jobId <= 0) return false;

                await WaitForUsbPrintCompleteAsync(jobId);
                return true;
            }
            catch (System.Exception ex)
            {
                _logger.LogMessage($"Zpl2Printer USB send error ({_printerSettings.Name})", ErrorLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// The job is treated as printed once its id is no longer in the printer's spooler queue;
        /// on timeout it only logs.
        /// </summary>
        private async Task WaitForUsbPrintCompleteAsync(int jobId)
        {
            await Task.Delay(PrintStartDelayMs);

            var deadline = System.DateTime.UtcNow.AddMilliseconds(PrintConfirmTimeoutMs);

            while (System.DateTime.UtcNow < deadline)
            {
                if (!RawPrinterHelper.IsJobInQueue(_printerSettings.Name, jobId))
                {
                    _logger.LogMessage($"Zpl2Printer: USB job {jobId} complete ({_printerSettings.Name})", ErrorLevel.Info);
                    return;
                }

                await Task.Delay(PrintConfirmPollMs);
            }

            _logger.LogMessage($"Zpl2Printer: timed out waiting for USB job {jobId} confirmation ({_printerSettings.Name})", ErrorLevel.Warning);
        }

        /// <summary>
        /// Sends a raw command with no reply read, on a fresh synchronous connection outside
        /// _printerLock; network errors are logged here, while spooler errors propagate to the
        /// caller.
        /// </summary>
        private void SendZplCommand(string command)
        {
            var data = Encoding.UTF8.GetBytes(command);

            if (_printerSettings.PrinterCommsType == PrinterCommsType.Network)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(_ipAddress, _tcpPort);
                        using (var stream = client.GetStream())
                        {
                            stream.Write(data, 0, data.Length);
                            stream.Flush();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    _logger.LogMessage("Zpl2Printer command send error", ErrorLevel.Warning, ex);
                }
            }
            else
            {
                RawPrinterHelper.SendStringToPrinter(_printerSettings.Name, command);
            }
        }
    }
}
