/*
 * Loads the configured printers on activation and selects one, and every printer change calls
 * Retry. Retry stops the fast tagging service, points it at the printer and its template, starts
 * it and subscribes to its four events. Uninitialize is the single teardown path: it stops the
 * service and detaches the handlers, and runs before each restart, on a configuration-changed
 * message, on a device failure and on deactivation. FastTagModel.IsInitializing and InitMessage
 * carry the not-ready state to the view, FastTagMessage reports each scan, and generated print
 * jobs are republished on the event aggregator.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// Quickly scan a SKU barcode and print its tags: each scan becomes a print job on the chosen
    /// printer, with the SKU's default template.
    /// </summary>
    public class FastTaggingViewModel : TorrimexViewModelBase, IHandle<TorrimexConfigurationChangedMessage>
    {
        private readonly IFastTaggingService _fastTaggingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IStateMachine<PrinterSettingModel> _printerConfig;
        private ObservableCollection<PrinterSettingModel> _printerList = new ObservableCollection<PrinterSettingModel>();
        private PrinterSettingModel _selectedPrinter;

        public FastTaggingViewModel(FastTagModel fastTagModel,
            IWindowManager windowManager,
            IFastTaggingService fastTaggingService,
            IEventAggregator eventAggregator,
            IStateMachine<PrinterSettingModel> printerConfig,
            ILogService logger) : base(windowManager, logger)
        {
            FastTagModel = fastTagModel;
            _fastTaggingService = fastTaggingService;
            _eventAggregator = eventAggregator;
            _printerConfig = printerConfig;
        }

        public override string PageName => "Fast Print";

        /// <summary>
        /// Shared with the view; the handlers write status text into it, and IsInitializing is
        /// cleared only once the service has started.
        /// </summary>
        public FastTagModel FastTagModel { get; }

        public ObservableCollection<PrinterSettingModel> PrinterList
        {
            get => _printerList;
            set
            {
                _printerList = value;
                NotifyOfPropertyChange(nameof(PrinterList));
            }
        }

        /// <summary>
        /// Choosing a printer (re)starts the service on it.
        /// </summary>
        public PrinterSettingModel SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                _selectedPrinter = value;
                NotifyOfPropertyChange(nameof(SelectedPrinter));
                Retry();
            }
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            // Subscribing lets Handle receive configuration-changed messages while the page is
            // active; OnDeactivate unsubscribes.
            _eventAggregator.Subscribe(this);
            PrinterList = (await _printerConfig.GetStateCollectionAsync()).ToObservableCollection();
            // A printer chosen before keeps its place if one with that name is still configured;
            // otherwise the first one is used. The setter then calls Retry.
            SelectedPrinter = PrinterList.FirstOrDefault(p => p.Name == SelectedPrinter?.Name) ?? PrinterList.FirstOrDefault();
        }

        /// <summary>
        /// Starts the service on the chosen printer; the reason shows when it cannot start.
        /// </summary>
        public async void Retry()
        {
            // Stopping and detaching first means a retry never leaves handlers attached twice;
            // removing a handler that was never attached does nothing.
            Uninitialize();
            FastTagModel.IsInitializing = true;
            if (SelectedPrinter == null)
            {
                FastTagModel.InitMessage = "No printers configured. Please add a printer in settings.";
                return;
            }
            try
            {
                _fastTaggingService.SetActivePrinter(SelectedPrinter.Name, SelectedPrinter.TemplatePath);
                await _fastTaggingService.StartServiceAsync(PrintModelType.FastTag);
                // Handlers are attached only after the service started, so a failed start leaves
                // none attached.
                _fastTaggingService.OnLabelRead += OnLabelRead;
                _fastTaggingService.OnPrintJobGenerated += OnPrintJobGenerated;
                _fastTaggingService.OnLabelNotFound += OnLabelNotFound;
                _fastTaggingService.OnConnectedDeviceFailure += OnConnectedDeviceFailure;
                FastTagModel.IsInitializing = false;
                FastTagModel.FastTagMessage = "Start scanning Labels to print tags";
            }
            catch (ArgumentException e)
            {
                // An ArgumentException's message is shown as the reason, while other errors get a
                // generic text and are logged.
                FastTagModel.InitMessage = e.Message;
            }
            catch (Exception e)
            {
                FastTagModel.InitMessage = "Unknown initialization error. Please try again later.";
                Logger.LogMessage("Initializing Fast Tagging - Error", ErrorLevel.Error, e);
            }
        }

        public void Handle(TorrimexConfigurationChangedMessage message)
        {
            FastTagModel.IsInitializing = true;
            FastTagModel.InitMessage = "Configuration Changed. Click Retry once you are ready.";
            Uninitialize();
        }

        private void Uninitialize()
        {
            _fastTaggingService.StopService();
            _fastTaggingService.OnLabelRead -= OnLabelRead;
            _fastTaggingService.OnPrintJobGenerated -= OnPrintJobGenerated;
            _fastTaggingService.OnLabelNotFound -= OnLabelNotFound;
            _fastTaggingService.OnConnectedDeviceFailure -= OnConnectedDeviceFailure;
        }

        private void OnLabelRead(object sender, FastTagScan e)
        {
            // Scans reported while IsInitializing is true leave FastTagMessage unchanged.
            if (!FastTagModel.IsInitializing)
            {
                FastTagModel.FastTagMessage = $"Label request received for {e.Barcode}";
            }
        }

        private void OnLabelNotFound(object sender, FastTagScan e)
        {
            FastTagModel.FastTagMessage = $"Invalid label scanned {e.Barcode}\r\n{e.Message}";
        }

        private void OnPrintJobGenerated(object sender, FastTagPrintJobGeneratedEventArgs e)
        {
            FastTagModel.FastTagMessage = $"Label request queued in printer for {e.PrintJob.PrintModel.Name}\r\nTemplate Used: {e.TemplateUsed}";
            // The print job is published on the current thread for other subscribers.
            _eventAggregator.PublishOnCurrentThread(e.PrintJob);
        }

        private void OnConnectedDeviceFailure(object sender, EventArgs e)
        {
            // A device failure stops the service until the user retries.
            FastTagModel.IsInitializing = true;
            FastTagModel.InitMessage = "Reconnect/Replace barcode device and try again";
            Uninitialize();
        }

        protected override void OnDeactivate(bool close)
        {
            // Leaving the page stops the service, so scans are not handled in the background.
            Uninitialize();
            _eventAggregator.Unsubscribe(this);
            base.OnDeactivate(close);
        }
    }
}
