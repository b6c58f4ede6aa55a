/*
 * Base for printers that spool label jobs on a background task. PrintFormattedLabel enqueues a job
 * and starts the spooler task Run if it is not already running. Run peeks at the head job and, if
 * that job is not yet sent, hands it through PrintQueuedFormattedLabel to the derived
 * SendPrintJob. A job stays queued after sending until the derived class calls OnPrintJobUpdated,
 * which removes it on success or marks it unsent so it is resent. A timer polls the derived
 * MonitorPrinterStatus at a standby or active interval, and status changes are logged and raised
 * as events. The file also holds the job models and a label template that fills placeholders by
 * reflection.
 */
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Printers
{
    public abstract class TorrimexPrinterBase : IDisposable
    {
        public string Name { get; private set; }

        /// <summary>
        /// Not readonly: CancelCurrentJob swaps in a new empty queue.
        /// </summary>
        protected PBlockingQueue<TorrimexPrinterInternalPrintJob> _printQueue = new PBlockingQueue<TorrimexPrinterInternalPrintJob>();
        protected readonly ILogService _logger;
        protected TorrimexPrinterStatus PrinterStatus { get; set; }
        /// <summary>
        /// Derived classes may set this when sending. Run sets it to null whenever the queue is
        /// empty, and GetPrinterJobStatus reports its JobName.
        /// </summary>
        protected TorrimexPrintJobNamePair _currentJobNamePair { get; set; }

        private Task _internalPrintSpoolerTask = null;
        private CancellationTokenSource _internalPrintSpoolerCts = null;

        /// <summary>
        /// Serialises StartPrintThread and KillPrintThread so that starting and stopping the
        /// spooler never interleave.
        /// </summary>
        private readonly SemaphoreSlim _threadLocker = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Run sets this on exit. KillPrintThread resets it before cancelling and then waits on it.
        /// </summary>
        private ManualResetEventSlim _killPrintThreadSyncroniser = new ManualResetEventSlim(false);

        public event EventHandler<PrintEventArgs> OnPrinterError;

        public event EventHandler<PrinterStatusChangedEventArgs> OnPrinterStatusChanged;
        public event EventHandler<PrinterErrorEventArgs> PrintErrorEvent;
        public event EventHandler<PrintJobUpdateEventArgs> PrintJobUpdateEvent;

        #region Constructors
        public TorrimexPrinterBase(string name, ILogService logger)
        {
            Name = name;

            PrinterStatus = new TorrimexPrinterStatus();
            // The status object calls this delegate with the old and new status whenever the
            // status changes.
            PrinterStatus.OnTorrimexPrinterStatusChanged = PrinterStatus_StatusUpdatedEvent;

            // Reads the derived override from inside the base constructor, before the derived
            // constructor body runs. Overrides must therefore not depend on derived fields.
            _statusCheckTimerInterval = _standbyMonitoringInterval;

            _logger = logger;
        }
        #endregion

        #region Printing
        /// <summary>
        /// Starts the spooler before enqueueing, so the new job is picked up by PeekData. Always
        /// returns true; batchNumber is only carried along for logging.
        /// </summary>
        public bool PrintFormattedLabel(string labelFormat, TorrimexPrintJobNamePair jobNamePair, int batchNumber)
        {
            StartPrintThread();
            _printQueue.Add(new TorrimexPrinterInternalPrintJob(labelFormat, jobNamePair, batchNumber));
            return true;
        }

        public void StartPrinting()
        {
            // Connects, then starts the spooler. Any exception from either step is swallowed.
            try
            {
                Connect();
                StartPrintThread();
            }
            catch (Exception)
            {
            }
        }

        public virtual void Connect() { }

        /// <summary>
        /// Derived overrides call this first and then do their own teardown, as MockPrinter does.
        /// </summary>
        public virtual void Disconnect()
        {
            KillPrintThread();
        }

        public void CancelCurrentJob()
        {
            // Jobs held by the old queue instance no longer appear in counts or in lookups from
            // OnPrintJobUpdated.
            _printQueue = new PBlockingQueue<TorrimexPrinterInternalPrintJob>();
        }

        public IPrinterJobStatus GetPrinterJobStatus()
        {
            return new PrinterJobStatus()
            {
                QueuedJobCount = _printQueue.Count(),
                CurrentJobName = _currentJobNamePair?.JobName
            };
        }

        public TorrimexPrinterStatus GetPrinterStatus()
        {
            return PrinterStatus;
        }

        protected void OnPrintJobUpdated(PrintJobUpdateEventArgs e)
        {
            // Finds the queued job by InternalJobName. An update with no matching job is ignored.
            var job = _printQueue.GetItem((i) => i.JobNamePair.InternalJobName == e.InternalJobName);
            if (job != null)
            {
                if (e.Success)
                {
                    _printQueue.Remove(job);
                    // BeginInvoke raises the event on a pool thread without blocking the caller.
                    // The handler list is passed as the async state so the completion callback can
                    // call EndInvoke on it.
                    PrintJobUpdateEvent?.BeginInvoke(this, new PrintJobUpdateEventArgs(job.JobNamePair.JobName, job.JobNamePair.InternalJobName, e.Success), ar => { var d = (EventHandler<PrintJobUpdateEventArgs>)ar.AsyncState; d.EndInvoke(ar); }, PrintJobUpdateEvent);
                }
                else
                {
                    // Setting NotSent makes SentToPrinter false, so Run sends the job again the
                    // next time it peeks it.
                    job.State = PrintLabelState.NotSent;
                    _logger.LogMessage("Re-printing label: " + e.InternalJobName);
                }
            }
        }

        private void PrinterStatus_StatusUpdatedEvent(TorrimexPrinterStatus oldStatus, TorrimexPrinterStatus newStatus)
        {
            // Logs at WARN when communication is anything but Connected or the printer is Offline
            // or Offline_Error, and at INFO otherwise.
            var errLevel = newStatus.PrinterComStatus != TorrimexPrinterComStatus.Connected ||
                newStatus.PrinterOperationalStatus == TorrimexPrinterOperationalStatus.Offline ||
                newStatus.PrinterOperationalStatus == TorrimexPrinterOperationalStatus.Offline_Error ?
                Melvetor.Squid.Contract.Enums.ErrorLevel.WARN : Melvetor.Squid.Contract.Enums.ErrorLevel.INFO;

            _logger.LogMessage($"[{Name}] Printer status changed: {oldStatus.GetErrorMessage()} -> {newStatus.GetErrorMessage()}",
                errLevel);

            var printerEventArgs = new PrinterStatusChangedEventArgs(Name, oldStatus, newStatus);
            OnPrinterStatusChanged?.BeginInvoke(this, printerEventArgs, ar => { var d = (EventHandler<PrinterStatusChangedEventArgs>)ar.AsyncState; d.EndInvoke(ar); }, OnPrinterStatusChanged);

            // Fires only on the transition into the Error com status, not on repeated Error
            // updates. Unlike the status event, it is invoked synchronously.
            if (newStatus.PrinterComStatus == TorrimexPrinterComStatus.Error && newStatus.PrinterComStatus != oldStatus.PrinterComStatus)
            {
                OnPrinterError?.Invoke(this, new PrintEventArgs(newStatus.GetErrorMessage(), PrintEventType.Job_Error_Occurred));
            }
        }

        private void StartPrintThread()
        {
            // Release sits after the catch, so the semaphore is released even when starting the
            // task throws.
            _threadLocker.Wait();
            try
            {
                // Does nothing if a spooler task already exists. Otherwise the previous token
                // source is cancelled and disposed before a new one is made.
                if (_internalPrintSpoolerTask == null)
                {
                    _internalPrintSpoolerCts?.Cancel();
                    _internalPrintSpoolerCts?.Dispose();

                    _internalPrintSpoolerCts = new CancellationTokenSource();
                    _internalPrintSpoolerTask = Task.Run(Run);
                    // Polling switches to the active interval while the spooler runs.
                    StartActiveMonitoring();
                }
            } catch (Exception)
            {

            }
            _threadLocker.Release();
        }

        private void KillPrintThread()
        {
            _threadLocker.Wait();
            // The standby interval takes effect only when CheckStatus next re-arms the timer. This
            // method does not reschedule it.
            if (_statusCheckTimerInterval != _standbyMonitoringInterval)
            {
                _logger.LogMessage($"[{Name}] Monitoring interval -> standby ({_standbyMonitoringInterval}ms)");
            }
            _statusCheckTimerInterval = _standbyMonitoringInterval;

            if (_internalPrintSpoolerTask != null)
            {
                _logger.LogMessage("Killing print thread");

                // Reset comes before Cancel so that a Set left over from an earlier Run exit
                // cannot satisfy this wait.
                _killPrintThreadSyncroniser.Reset();
                _internalPrintSpoolerCts.Cancel();
                // Waits at most 5000 ms. On timeout it logs a warning and returns, and the task
                // may still be running.
                if (_internalPrintSpoolerTask != null && !_killPrintThreadSyncroniser.Wait(5000))
                {
                    _logger.LogMessage("Timeout out waiting for the InternalPrintSpoolerTask to die", Melvetor.Squid.Contract.Enums.ErrorLevel.WARN);
                }
            }

            _threadLocker.Release();
        }

        private async Task Run()
        {
            _logger.LogMessage("Starting TorrimexPrinterBase print thread");
            bool hasRaisedError = false;

            // PeekData checks the token at least every 100 ms, so the loop sees cancellation
            // within about that time.
            while (_internalPrintSpoolerCts != null && !_internalPrintSpoolerCts.IsCancellationRequested)
            {
                try
                {
                    if (_printQueue.Count() == 0)
                    {
                        _logger.LogMessage($"Print Queue count: {0}");
                        _currentJobNamePair = null;
                    }

                    // Returns the head job without removing it, or null when cancelled with an
                    // empty queue.
                    var job = _printQueue.PeekData(_internalPrintSpoolerCts.Token);

                    // A job already sent is skipped and stays at the head until OnPrintJobUpdated
                    // removes it or resets it to NotSent.
                    if (!_internalPrintSpoolerCts.IsCancellationRequested && job != null && !job.SentToPrinter)
                    {
                        var res = await PrintQueuedFormattedLabel(job);
                        if (!res)
                        {
                            // Raises PrintErrorEvent once per run of consecutive failures. For
                            // example, three failures in a row produce one event, and the next
                            // success clears the flag.
                            if (!hasRaisedError)
                            {
                                PrintErrorEvent?.Invoke(this, new PrinterErrorEventArgs());
                                hasRaisedError = true;
                            }
                            // Blocks the pool thread for one second, then retries the same head
                            // job.
                            Thread.Sleep(1000);
                            continue;
                        }
                        job.SentToPrinter = true;
                        hasRaisedError = false;
                    }
                }
                catch (ThreadAbortException)
                {
                    _logger.LogMessage("TorrimexPrinterBase print thread aborted", Melvetor.Squid.Contract.Enums.ErrorLevel.INFO);
                }
                catch (Exception ex)
                {
                    _logger.LogMessage("PrinterService 'Run' thread exception", Melvetor.Squid.Contract.Enums.ErrorLevel.ERROR, ex);
                }
            }

            // Clearing the task lets a later StartPrintThread start a new spooler. Set then
            // releases KillPrintThread.
            _internalPrintSpoolerTask = null;
            _killPrintThreadSyncroniser.Set();
            _logger.LogMessage("Exiting TorrimexPrinterBase print thread");
        }

        private async Task<bool> PrintQueuedFormattedLabel(TorrimexPrinterInternalPrintJob job)
        {
            // Sends only while the tracked com status is Connected. Otherwise it returns false,
            // and Run treats that as a failure and retries after one second.
            if (PrinterStatus.PrinterComStatus == TorrimexPrinterComStatus.Connected)
            {
                _logger.LogMessage($"Sending Job to printer: {job.JobNamePair.InternalJobName}, {job.JobNamePair.JobName}, {job.BatchNumebr}");
                _logger.LogMessage($"Print Queue count: {_printQueue.Count()}");

                var res = await SendPrintJob(job.Format, job.JobNamePair);

                if (!res)
                {
                    _logger.LogMessage($"Failed to send Job to printer: {job.JobNamePair.InternalJobName}, {job.JobNamePair.JobName}, {job.BatchNumebr}");
                }
                return res;
            }
            else
            {
                _logger.LogMessage($"Attempted to send Job to printer: {job.JobNamePair.InternalJobName},  {job.JobNamePair.JobName}, but printer status: {PrinterStatus.GetErrorMessage()}");
                _logger.LogMessage($"Print Queue count: {_printQueue.Count()}");

                return false;
            }
        }

        /// <summary>
        /// Returning true means the job was accepted and Run marks it sent. The final outcome is
        /// reported through OnPrintJobUpdated.
        /// </summary>
        protected abstract Task<bool> SendPrintJob(string format, TorrimexPrintJobNamePair jobNamePair);
        #endregion

        #region Status Monitoring
        private int _statusCheckTimerInterval;
        private Timer _statusCheckTimer;
        /// <summary>
        /// While false, CheckStatus still polls once when called but does not re-arm the timer.
        /// </summary>
        protected bool _statusMonitoringActive = false;

        protected abstract int _activeMonitoringInterval { get; }
        protected abstract int _standbyMonitoringInterval { get; }

        public void StartStatusMonitoring()
        {
            _statusMonitoringActive = true;
            if (_statusCheckTimer == null)
            {
                // Created disarmed, since -1 means Infinite. CheckStatus arms it after its first
                // poll.
                _statusCheckTimer = new Timer(CheckStatus, null, -1, -1);
            }
            _statusCheckTimerInterval = _standbyMonitoringInterval;
            // Polls immediately, then re-arms at the standby interval.
            CheckStatus(null);
        }

        public void StopStatusMonitoring()
        {
            _statusMonitoringActive = false;
            // Disarmed before disposal. Setting it to null lets a later StartStatusMonitoring
            // create a new timer.
            _statusCheckTimer?.Change(-1, -1);
            _statusCheckTimer?.Dispose();
            _statusCheckTimer = null;
        }

        private void StartActiveMonitoring()
        {
            // Cancels any pending tick so the immediate poll below re-arms the timer with the
            // active interval. If monitoring is inactive, the timer stays stopped.
            _statusCheckTimer?.Change(-1, -1);  //Force cancel existing timer
            if (_statusCheckTimerInterval != _activeMonitoringInterval)
            {
                _logger.LogMessage($"[{Name}] Monitoring interval -> active ({_activeMonitoringInterval}ms)");
            }
            _statusCheckTimerInterval = _activeMonitoringInterval;
            CheckStatus(null);
        }

        /// <summary>
        /// Re-arms as one-shot after each poll, so the interval runs from the end of one poll to
        /// the next tick.
        /// </summary>
        private void CheckStatus(object state)
        {
            MonitorPrinterStatus();
            if (_statusMonitoringActive)
            {
                _statusCheckTimer?.Change(_statusCheckTimerInterval, -1);
            }
        }
        protected abstract void MonitorPrinterStatus();
        #endregion

        /// <summary>
        /// Stops the spooler first, waiting up to 5 s, before disposing the token source, sync
        /// objects and timer.
        /// </summary>
        public void Dispose()
        {
            KillPrintThread();
            _internalPrintSpoolerCts?.Cancel();
            _internalPrintSpoolerCts?.Dispose();
            _threadLocker?.Dispose();
            _killPrintThreadSyncroniser?.Dispose();
            _statusCheckTimer?.Dispose();
        }
    }

    #region Models
    /// <summary>
    /// JobName is the caller-facing name. InternalJobName is the key that OnPrintJobUpdated uses to
    /// match updates to queued jobs.
    /// </summary>
    public class TorrimexPrintJobNamePair
    {
        public string JobName { get; set; }
        public string InternalJobName { get; set; }


        public TorrimexPrintJobNamePair()
        {

        }
    }

    public class TorrimexPrinterInternalPrintJob
    {
        public string Format { get; set; }
        public TorrimexPrintJobNamePair JobNamePair { get; set; }
        public PrintLabelState State { get; set; }
        public int BatchNumebr { get; private set; }

        /// <summary>
        /// True for any State other than NotSent. Setting true maps to SentToPrinter and false to
        /// NotSent.
        /// </summary>
        public bool SentToPrinter
        {
            get { return State != PrintLabelState.NotSent; }

            set { State = value == true ? PrintLabelState.SentToPrinter : PrintLabelState.NotSent; }
        }

        public TorrimexPrinterInternalPrintJob(string labelFormat, TorrimexPrintJobNamePair jobNamePair, int batchNumber)
        {
            Format = labelFormat;
            JobNamePair = jobNamePair;
            State = PrintLabelState.NotSent;
            BatchNumebr = batchNumber;
        }
    }

    /// <summary>
    /// Label template read from JSON, with TemplateType serialised as its enum name. FormatString
    /// holds placeholder tokens that are listed in FormatProperties.
    /// </summary>
    public class TorrimexPrintLabelTemplate
    {
        public int Version { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TorrimexPrintLabelTemplateType TemplateType { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Dpi { get; set; }

        public string Data { get; set; }

        public string FormatString { get; set; }
        public List<string> FormatProperties { get; set; }

        /// <summary>
        /// Each token is trimmed of '~'. The text before its first '.' picks the print property by
        /// SubStringName, and the whole token is replaced by GetPropertyValue on that property's
        /// Value. For example, "~Item.Name~" finds property "Item" and then reads member Name of
        /// its value. Tokens without a matching property are logged and left in the text.
        /// Exceptions are logged as CRITICAL and rethrown.
        /// </summary>
        public string LoadDynamicContent(IList<SubstringPropertyModel> printProperties, ILogService logService)
        {
            try
            {
                var loadLabel = FormatString;
                if (FormatProperties != null && FormatProperties.Count > 0)
                {
                    foreach (var formatProperty in FormatProperties)
                    {
                        var formatTrimmed = formatProperty.Trim('~');
                        var formatPropName = formatTrimmed;
                        if (formatTrimmed.Contains('.'))
                        {
                            //Support for write proerties
                            formatPropName = formatTrimmed.Split('.')[0];
                        }

                        var printProp = printProperties.FirstOrDefault(p=>p.SubStringName == formatPropName);
                        if (printProp != null)
                        {
                            // A null Value becomes an empty string, so reflection then runs
                            // against a string.
                            loadLabel = loadLabel.Replace(formatProperty, GetPropertyValue(formatTrimmed, printProp?.Value ?? ""));
                        }
                        else
                        {
                            logService.LogMessage($"Template print property not found in file: {formatProperty}");
                        }
                    }
                }
                return loadLabel;
            }
            catch (Exception ex)
            {
                logService.LogMessage(ex.Message, Melvetor.Squid.Contract.Enums.ErrorLevel.CRITICAL, ex);
                throw;
            }
        }

        /// <summary>
        /// Drops the first dotted segment, which names the print property, then resolves the rest
        /// against payload. A single remaining name is read with GetNextMember. Several names are
        /// walked member by member.
        /// </summary>
        public static string GetPropertyValue(string formatProperty, object payload)
        {
            var models = payload.GetType().GetProperties().ToList();

            // With no dot, for example token "Item", nothing is stripped. If payload has no member
            // named Item, the payload's own ToString is returned.
            if (formatProperty.Contains('.'))
            {
                //Trim off write property
                var ind = formatProperty.IndexOf('.');
                formatProperty = formatProperty.Substring(ind + 1);
            }

            if (formatProperty.Contains('.'))
            {
                var path = formatProperty.Split('.');

                object currObj = payload;

                object value = new object();
                foreach (var item in path)
                {
                    // A segment containing ExtendedPropertyList takes the first property whose
                    // name contains that text. It looks up the list entry named by the last path
                    // segment and ends the walk there.
                    if (item.Contains("ExtendedPropertyList"))
                    {
                        var propList = currObj.GetType().GetProperties().First(p => p.Name.Contains("ExtendedPropertyList")).GetValue(currObj) as List<ReadItemExtendedPropertyDto>;

                        var extendedPropertyName = path.Last();

                        value = ((WriteItemExtendedPropertyDto)propList?.FirstOrDefault(e => e.Name == extendedPropertyName))?.Value;
                        break;
                    }
                    value = GetNextMember(currObj, item);
                    currObj = value;

                    // A null member ends the walk, and an empty string is returned.
                    if (value == null)
                        break;
                }

                if (value == null)
                    value = "";

                return value.ToString();

            }
            else
            {
                var val = GetNextMember(payload, formatProperty);
                if (val != null)
                {
                    return val.ToString();
                }
                return payload.ToString();
            }
        }

        /// <summary>
        /// Resolves a public property with exactly this name first. Otherwise the segment is
        /// treated as a method call whose parentheses hold a JSON list of InvokeParameter objects.
        /// For example, Substring([{"Type":"Int","Value":"0"},{"Type":"Int","Value":"3"}]) calls
        /// Substring(int, int). Text is taken from after '(' up to the last character. Parse errors
        /// are swallowed, and an unmatched name yields null.
        /// </summary>
        private static object GetNextMember(object lastMember, string propertyLevel)
        {
            object res = null;
            if (!lastMember.GetType().GetProperties().ToList().Any(p => p.Name == propertyLevel))
            {
                var methodName = propertyLevel;
                //Check for method arguments
                var parameters = new List<object>(); ;
                var parameterTypes = new List<Type>();
                if (propertyLevel.IndexOf('(') > 0)
                {
                    //Parse arguments
                    try
                    {
                        var opneParenIndex = propertyLevel.IndexOf('(');
                        var paramList = propertyLevel.Substring(opneParenIndex + 1, propertyLevel.Length - opneParenIndex - 2);

                        var args = JsonConvert.DeserializeObject<List<InvokeParameter>>(paramList);

                        if (args != null && args.Count > 0)
                        {
                            foreach (var arg in args)
                            {
                                parameters.Add(arg.GetParamterValue());
                                parameterTypes.Add(arg.GetParameterType());
                            }
                        }
                        methodName = propertyLevel.Substring(0, propertyLevel.IndexOf('('));
                    }
                    catch (Exception)
                    {

                    }
                }
                // LimitWhiteSpace is handled specially, on the ToString of the current object.
                if (methodName == "LimitWhiteSpace")
                {
                    res = ReplaceWhitespace(lastMember.ToString());
                    lastMember = res;
                    return res;
                }
                else if (lastMember.GetType().GetMethods().ToList().Any(m => m.Name == methodName))
                {
                    // The overload is chosen by the exact parameter types. With no arguments, the
                    // parameterless overload is used.
                    res = lastMember.GetType().GetMethod(methodName, parameterTypes.ToArray()).Invoke(lastMember, parameters.ToArray());
                    lastMember = res;
                    return res;
                }

                res = null;
                return res;
            }
            res = lastMember.GetType().GetProperty(propertyLevel).GetValue(lastMember);
            lastMember = res;
            return res;
        }

        /// <summary>
        /// Type selects both the CLR type used for overload lookup and how Value is parsed.
        /// Unparseable numbers become 0 and unparseable dates become default(DateTime), because the
        /// TryParse results are not checked.
        /// </summary>
        public class InvokeParameter
        {
            public ParameterType Type { get; set; }
            public string Value { get; set; }

            public Type GetParameterType()
            {
                switch (Type)
                {
                    case ParameterType.String:
                        return typeof(string);
                    case ParameterType.Int:
                        return typeof(int);
                    case ParameterType.Double:
                        return typeof(double);
                    case ParameterType.Float:
                        return typeof(float);
                    case ParameterType.DateTime:
                        return typeof(DateTime);
                    default:
                        return typeof(string);
                }
            }

            public object GetParamterValue()
            {
                switch (Type)
                {
                    case ParameterType.String:
                        return Value;
                    case ParameterType.Int:
                        int intRes = 0;
                        int.TryParse(Value, out intRes);
                        return intRes;
                    case ParameterType.Double:
                        double doubleRes = 0;
                        double.TryParse(Value, out doubleRes);
                        return doubleRes;
                    case ParameterType.Float:
                        float floatRes = 0;
                        float.TryParse(Value, out floatRes);
                        return floatRes;
                    case ParameterType.DateTime:
                        DateTime dateRes = new DateTime();
                        DateTime.TryParse(Value, out dateRes);
                        return dateRes;
                    default:
                        return Value;
                }
            }

        }
        public enum ParameterType
        {
            String,
            Int,
            Double,
            Float,
            DateTime
        }

        /// <summary>
        /// Matches a run of spaces followed by one more space or the end. Replacing with $1 keeps a
        /// single space, or nothing at the end. For example, "A   B  " becomes "A B", and a lone
        /// space between words is left unmatched.
        /// </summary>
        private static readonly Regex sWhitespace = new Regex(" +( |$)");

        private static string ReplaceWhitespace(string input, string replacement)
        {
            return sWhitespace.Replace(input, replacement);
        }
        private static string ReplaceWhitespace(string input)
        {
            return sWhitespace.Replace(input, "$1");
        }
    }
    #endregion
}
