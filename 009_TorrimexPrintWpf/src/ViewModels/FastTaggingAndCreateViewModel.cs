/*
 * Runs the fast print-and-create screen. On activation it loads the stored printer settings and
 * the application setting and picks a printer. Setting SelectedPrinter passes that printer and its
 * template to the fast tagging service, and on success starts the service and attaches its event
 * handlers. Those handlers write scan results into FastTagModel and forward each generated print
 * job on the event aggregator. A one-shot timer turns each result message back into a waiting
 * prompt. A configuration change or a device failure stops the service, and deactivation also
 * unsubscribes and, on close, disposes the timer.
 */
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.WpfHelpers;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Messaging.Messages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.Wpf.ViewModels
{
    public class FastTaggingAndCreateViewModel : TorrimexViewModelBase, IHandle<TorrimexConfigurationChangedMessage>
    {
        #region Private/Public fields

        private readonly IFastTaggingService _fastTaggingService;
        private readonly IEventAggregator _eventAggregator;        

        private Timer _displayResetTimer;
        /// <summary>
        /// Milliseconds a scan result stays on screen before OnDisplayResetTimerElapsed replaces it
        /// with the waiting prompt.
        /// </summary>
        private readonly int _displayResetTimeoutMs = 5000;
        public override string PageName => "Fast Print & Create";

        private readonly IItemCreatorService _itemCreatorService;
        private readonly IStateMachine<PrinterSettingModel> _printerConfig;
        private readonly IStateMachine<TorrimexSetting> _torrimexConfig;

        private List<PrinterSettingModel> _printerModels = new List<PrinterSettingModel>();
        private TorrimexSetting _torrimexSetting;

        private ObservableCollection<PrinterSettingModel> _printerList = new ObservableCollection<PrinterSettingModel>();

        /// <summary>
        /// Null unless the factory's scanner implements IDummyBarcodeScanner, because the
        /// constructor assigns it with an "as" cast.
        /// </summary>
        private readonly IDummyBarcodeScanner _dummyBarcodeScanner;
        private System.Windows.Input.ICommand _pasteBarcodeCommand;

        #endregion Private/Public fields

        #region Properties

        public FastTagModel FastTagModel { get; }
        public bool ShowPasteHint => _dummyBarcodeScanner is not null;
        /// <summary>
        /// Built once on first access. Its CanExecute mirrors ShowPasteHint, so pasting is only
        /// enabled when a dummy scanner exists.
        /// </summary>
        public System.Windows.Input.ICommand PasteBarcodeCommand =>
            _pasteBarcodeCommand ??= new RelayCommand(_ => PasteBarcode(), _ => ShowPasteHint);

        public void PasteBarcode()
        {
            // Pasting is ignored while the screen shows an init message, matching how
            // _fastTaggingService_OnLabelRead drops scans in that state.
            if (FastTagModel.IsInitializing)
                return;

            // Surrounding whitespace is trimmed, so clipboard text made only of spaces or line
            // breaks submits nothing.
            var raw = System.Windows.Clipboard.GetText()?.Trim();
            if (!string.IsNullOrWhiteSpace(raw))
                _dummyBarcodeScanner?.SubmitBarcode(raw);
        }

        public ObservableCollection<PrinterSettingModel> PrinterList
        {
            get => _printerList;
            set
            {
                // The whole collection is replaced rather than edited, and the notification makes
                // bindings pick up the new instance.
                _printerList = value;
                NotifyOfPropertyChange(nameof(PrinterList));
            }
        }

        public string SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                // Every assignment re-runs the printer update, even one with the same name, so
                // LoadPrintersAsync restarting with the previous selection re-initializes the
                // service.
                _selectedPrinter = value;
                NotifyOfPropertyChange(nameof(SelectedPrinter));

                // The InitializeAsync task is not awaited. InitializeAsync catches its own
                // exceptions and reports them through FastTagModel.InitMessage.
                if (UpdateActivePrinter())
                    InitializeAsync();
            }
        }

        #endregion Properties

        #region Constructor

        public FastTaggingAndCreateViewModel(
               FastTagModel fastTagModel,
               IWindowManager windowManager,
               IFastTaggingService fastTaggingService,
               IItemCreatorService itemCreatorService,
               IEventAggregator eventAggregator,
               IStateMachine<PrinterSettingModel> printerConfig,
               IStateMachine<TorrimexSetting> torrimexConfig,
               ILogService logger,
               IBarcodeScannerFactory barcodeScannerFactory) : base(windowManager, logger)
        {
            FastTagModel = fastTagModel;
            _fastTaggingService = fastTaggingService;
            _eventAggregator = eventAggregator;
            _itemCreatorService = itemCreatorService;
            _printerConfig = printerConfig;
            _torrimexConfig = torrimexConfig;
            _dummyBarcodeScanner = barcodeScannerFactory.GetBarcodeScanner() as IDummyBarcodeScanner;

            // A timer built with only a callback stays idle until KickDisplayResetTimer arms it.
            _displayResetTimer = new Timer(OnDisplayResetTimerElapsed);
        }

        #endregion Constructor

        #region Methods

        protected override async void OnActivate()
        {
            // The printer list and selection are loaded before subscribing to configuration
            // messages and before the base activation runs.
            await ResetAsync();

            _eventAggregator.Subscribe(this);

            // OnDeactivate disposes and nulls the timer when the screen closes, so a screen that
            // is activated again needs a new one.
            if (_displayResetTimer == null)
                _displayResetTimer = new Timer(OnDisplayResetTimerElapsed);

            base.OnActivate();
        }

        public async Task ResetAsync()
        {
            await LoadPrintersAsync();
        }

        public async Task InitializeAsync()
        {
            try
            {
                // This stays true on every path except full success, which keeps label reads and
                // paste ignored after any failure.
                FastTagModel.IsInitializing = true;

                await _fastTaggingService.StartServiceAsync(PrintModelType.FastTagAndCreate);

                // Each handler is removed before it is added, so repeated initializations leave
                // each handler attached once rather than stacking duplicates.
                _fastTaggingService.OnLabelRead -= _fastTaggingService_OnLabelRead;
                _fastTaggingService.OnLabelRead += _fastTaggingService_OnLabelRead;

                _fastTaggingService.OnPrintJobGenerated -= _fastTaggingService_OnPrintjobGenerated;
                _fastTaggingService.OnPrintJobGenerated += _fastTaggingService_OnPrintjobGenerated;

                _fastTaggingService.OnLabelNotFound -= _fastTaggingService_OnLabelNotFound;
                _fastTaggingService.OnLabelNotFound += _fastTaggingService_OnLabelNotFound;

                _fastTaggingService.OnConnectedDeviceFailure -= _fastTaggingService_OnConnectedDeviceFailure;
                _fastTaggingService.OnConnectedDeviceFailure += _fastTaggingService_OnConnectedDeviceFailure;

                Logger.LogMessage($"Initializing Fast Tagging - Success", ErrorLevel.Debug);

                // On this failure the service has already been started and its handlers attached.
                // IsInitializing stays true, so _fastTaggingService_OnLabelRead ignores reads
                // until a later successful initialization.
                if (await _itemCreatorService.ValidateCreatePlaceAsync() == false)
                {
                    _eventAggregator.PublishOnCurrentThread(new ToastMessage
                    {
                        Type = ToastType.Error,
                        Title = "Setup Error",
                        Description = "Item create Place not configured, please configure in settings"
                    });

                    new ShowDialogMessage(Dialog.Settings).Send();
                    FastTagModel.InitMessage = "Item create Place not configured, please configure in settings";
                    return;
                }

                FastTagModel.IsInitializing = false;
                FastTagModel.FastTagMessage = "Start scanning Labels to print tags";
            }
            catch (ArgumentException e)
            {
                // ArgumentException messages are shown to the user as they are and logged at
                // Debug. Any other exception gets a generic message and is logged at Error.
                FastTagModel.IsInitializing = true;
                FastTagModel.InitMessage = e.Message;
                Logger.LogMessage($"Initializing Fast Tagging - Error {FastTagModel.InitMessage}", ErrorLevel.Debug, e);
            }
            catch (Exception e)
            {
                FastTagModel.IsInitializing = true;
                FastTagModel.InitMessage = "Unknown initialization error. Please try again later.";
                Logger.LogMessage($"Initializing Fast Tagging - Error {FastTagModel.InitMessage}", ErrorLevel.Error, e);
            }
        }

        public void Handle(TorrimexConfigurationChangedMessage message)
        {
            FastTagModel.IsInitializing = true;
            FastTagModel.InitMessage = "Configuration Changed. Click Retry once you are ready.";
            // Stops the service and detaches its handlers. Nothing in this class restarts it until
            // SelectedPrinter is set again or InitializeAsync is called.
            Uninitialize();
        }

        #region Printer Config

        private async Task LoadPrintersAsync()
        {
            var printers = await _printerConfig.GetStateCollectionAsync();
            var config = await _torrimexConfig.GetStateCollectionAsync();
            // Only the first stored setting is used. A null or empty collection leaves
            // _torrimexSetting null, and the template panel then shows "None".
            var torrimexSetting = config?.FirstOrDefault();

            // A null printer collection becomes an empty list, so later lookups find no printer
            // instead of throwing.
            _printerModels = printers?.ToList() ?? new List<PrinterSettingModel>();
            _torrimexSetting = torrimexSetting;
            OnUIThread(() =>
            {
                var printers = _printerModels ?? Enumerable.Empty<PrinterSettingModel>();
                PrinterList = printers.ToObservableCollection();
            });

            // Prefer the user's last selection; fall back to the saved setting, then to the first printer
            var preferred = SelectedPrinter;
            if (string.IsNullOrEmpty(preferred))
                preferred = string.IsNullOrEmpty(torrimexSetting?.SelectedPrinter)
                    ? _printerModels?.FirstOrDefault()?.Name
                    : torrimexSetting.SelectedPrinter;

            // The selection is assigned after the list is posted to the UI thread. The assignment
            // runs UpdateActivePrinter and, on success, InitializeAsync. For example, with no
            // earlier selection, no saved printer and printers [A, B], "A" is chosen.
            OnUIThread(() =>
            {
                SelectedPrinter = preferred;
            });
        }

        bool UpdateActivePrinter()
        {
            try
            {
                // Only null counts as no printer here. LoadPrintersAsync leaves the selection null
                // when there is no earlier selection, no saved printer and the printer list is
                // empty.
                if (_selectedPrinter is null)
                {
                    FastTagModel.IsInitializing = true;
                    FastTagModel.InitMessage = "No printers configured. Please add a printer in settings.";
                    return false;
                }

                FastTagModel.IsInitializing = true;
                // A selected name that matches no stored printer passes a null template path to
                // SetActivePrinter.
                var templatePath = _printerModels?
                    .FirstOrDefault(p => p.Name == _selectedPrinter)?.TemplatePath;
                _fastTaggingService.SetActivePrinter(_selectedPrinter, templatePath);
                // This is reached only if SetActivePrinter does not throw. On either catch path,
                // IsInitializing stays true from the assignment above.
                FastTagModel.IsInitializing = false;
            }
            catch (ArgumentException e)
            {
                FastTagModel.InitMessage = e.Message;
                Logger.LogMessage($"Update Active Printer - Error {FastTagModel.InitMessage}", ErrorLevel.Debug);
                return false;
            }
            catch (Exception)
            {
                FastTagModel.InitMessage = "Unknown Error Selecting Printer. Please try again later.";
                Logger.LogMessage($"Update Active Printer - Error {FastTagModel.InitMessage}", ErrorLevel.Error);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early no-printer return, so the template names
                // always reflect the current selection.
                UpdateInfoPanel();
            }

            return true;
        }

        /// <summary>
        /// Looks up the selected printer's TemplatePath and shows only its file name, for example
        /// "templates/tag.prn" gives "tag.prn". A missing printer or a blank path gives "None".
        /// </summary>
        public string PrinterDefaultTemplateName =>
            _printerModels?.FirstOrDefault(p => p.Name == SelectedPrinter)
                               ?.TemplatePath is { } path
                        && !string.IsNullOrWhiteSpace(path)
                ? Path.GetFileName(path)
                : "None";

        /// <summary>
        /// Takes the file name of the application setting's SelectedTemplate, or "None" when there
        /// is no setting or the template is blank.
        /// </summary>
        public string AppDefaultTemplateName =>
            _torrimexSetting?.SelectedTemplate is { } t
                        && !string.IsNullOrWhiteSpace(t)
                ? Path.GetFileName(t)
                : "None";

        /// <summary>
        /// With printer template "tag.prn" and no application template, the text reads "SKU Cloud
        /// Default: (if set)  →  Printer Default: tag.prn  →  Application Default: None".
        /// </summary>
        public string TemplatePriorityChain =>
            "SKU Cloud Default: (if set)  →  Printer Default: " + PrinterDefaultTemplateName
                                + "  →  Application Default: " + AppDefaultTemplateName;

        void UpdateInfoPanel()
        {
            NotifyOfPropertyChange(nameof(PrinterDefaultTemplateName));
            NotifyOfPropertyChange(nameof(TemplatePriorityChain));
        }

        #endregion Printer Config

        #region Display Timer

        void OnDisplayResetTimerElapsed(object state)
        {
            // The timer callback runs on a thread-pool thread, so the model update is marshalled
            // onto the UI thread.
            OnUIThread(() =>
            {
                FastTagModel.FastTagMessage = "Waiting for barcode scan...";
            });
        }

        void KickDisplayResetTimer()
        {
            // Arms a single firing _displayResetTimeoutMs from now with no repeat. Each call
            // restarts the countdown, so only the latest result gets its full five seconds.
            _displayResetTimer.Change(_displayResetTimeoutMs, Timeout.Infinite);
        }

        void StopDisplayResetTimer()
        {
            // Cancels any pending reset, so "Label request received" stays until a print-job or
            // not-found result arms the timer again.
            _displayResetTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        #endregion Display Timer

        #region Fast Tagging Events

        async void _fastTaggingService_OnConnectedDeviceFailure(object sender, EventArgs e)
        {
            // Blocks the screen with a reconnect message and stops the service, as a configuration
            // change does.
            FastTagModel.IsInitializing = true;
            FastTagModel.InitMessage = $"Reconnect/Replace barcode device and try again";
            Uninitialize();
        }

        public void Uninitialize()
        {
            // The service is stopped before the handlers are detached.
            _fastTaggingService.StopService();

            _fastTaggingService.OnLabelRead -= _fastTaggingService_OnLabelRead;
            _fastTaggingService.OnPrintJobGenerated -= _fastTaggingService_OnPrintjobGenerated;
            _fastTaggingService.OnLabelNotFound -= _fastTaggingService_OnLabelNotFound;
            _fastTaggingService.OnConnectedDeviceFailure -= _fastTaggingService_OnConnectedDeviceFailure;
        }

        private void _fastTaggingService_OnLabelNotFound(object sender, FastTagScan e)
        {
            FastTagModel.FastTagMessage =
                $"Invalid label scanned {e.Barcode}\r\n{e.Message}";

            KickDisplayResetTimer();
        }

        private void _fastTaggingService_OnPrintjobGenerated(object sender, FastTagPrintJobGeneratedEventArgs e)
        {
            var sb = new StringBuilder();

            // Builds one line per scanned GS1 AI except GTIN, sorted by AI code and written as
            // "Description: value".
            var aiMsg = e.FastTagScan.AIs
                .Where(x => x.Key.AI != Gs1AICode.GTIN)
                .OrderBy(x => x.Key.AI)
                .Select(x => $"{x.Key.Description}: {x.Value}");

            // The resulting message is a header naming the print model, then the AI lines, then a
            // "Template Used:" line.
            sb.AppendLine($"Label request queued in printer for {e.PrintJob.PrintModel.Name}");
            foreach (var item in aiMsg)
            {
                sb.AppendLine(item);
            }

            sb.AppendLine($"Template Used: {e.TemplateUsed}");
            FastTagModel.FastTagMessage = sb.ToString();

            KickDisplayResetTimer();
            // The print job is published on the aggregator for other subscribers after the message
            // is shown and the reset timer is armed.
            _eventAggregator.PublishOnCurrentThread(e.PrintJob);
        }

        private void _fastTaggingService_OnLabelRead(object sender, FastTagScan e)
        {
            // Reads are dropped while the screen shows an init message, so a failed or stopped
            // setup never overwrites the result text.
            if (FastTagModel.IsInitializing)
                return;

            FastTagModel.FastTagMessage = $"Label request received for {e.Barcode}";
            StopDisplayResetTimer();
        }

        #endregion Fast Tagging Events

        protected override void OnDeactivate(bool close)
        {
            // Stops the service and detaches its handlers on every deactivation, not only on
            // close. OnActivate reloads the printers and re-initializes through the
            // SelectedPrinter setter.
            Uninitialize();

            _eventAggregator.Unsubscribe(this);
            if (close)
            {
                _displayResetTimer?.Dispose();
                // Nulling the field lets OnActivate know it must build a new timer.
                _displayResetTimer = null;
            }

            base.OnDeactivate(close);
        }

        #endregion Methods

        /// <summary>
        /// Backing field for SelectedPrinter. A null value is what UpdateActivePrinter reports as
        /// no printers configured.
        /// </summary>
        private string _selectedPrinter;
    }
}
