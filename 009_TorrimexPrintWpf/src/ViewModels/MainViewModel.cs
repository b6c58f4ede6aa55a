/*
 * Acts as the app's shell: a Caliburn.Micro conductor holds one active screen chosen from the menu
 * and handles messages from the event aggregator for printing, exporting, opening order details,
 * errors and toasts. Every print request ends in QueuePrintJobAsync, whether it comes as a ready
 * IPrintJob, as print models from a batch or as a single serial tag. QueuePrintJobAsync hands the
 * job to the shared PrintQueueService and reports the outcome as a toast. The queue service starts
 * on the first activation after a login and stops when the window closes. Its error event feeds
 * back into Handle(PrintAppErrorMessage), so a connection failure opens the reconnect dialog, and
 * a successful reconnect restarts the paused queues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Ioc;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.Services.Messaging.Message;
using Torrimex.Print.Wpf.ViewModels.Configuration;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Messaging.Registration;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// The main window: shows the menu and the screen picked from it, opens the wizards and dialogs
    /// the screens ask for, and queues every print job on its printer's print manager.
    /// </summary>
    public class MainViewModel : Conductor<object>,
        IHandle<MenuSelectionChangedMessage>, IHandle<PrintOrderRequestMessage>, IHandle<ExportOrderRequestMessage>,
        IHandle<OrderDetailLoadMessage>, IHandle<PrintAppErrorMessage>, IHandle<ToastMessage>,
        IHandle<PrintSingleSerialTagMessage>, IHandle<OrderBatchPrintAndCreateConfirmationMessage>, IHandle<IPrintJob>
    {
        /// <summary>
        /// The login screen that opened this window (set by LoginViewModel).
        /// </summary>
        internal LoginViewModel _loginViewModel;

        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        private readonly ILogService _logger;
        private readonly IOrderPrintWizardViewModelFactory _orderPrintWizardFactory;
        private readonly IReconnectViewModelFactory _reconnectFactory;
        private readonly IOrderExporter _orderExporter;
        private readonly IPrintJobFactory _printJobFactory;
        /// <summary>
        /// Shared queue service: its two events are wired in the constructor, it starts in
        /// OnActivate and it stops in OnDeactivate when the window closes.
        /// </summary>
        private readonly PrintQueueService _printQueueService;
        private readonly ICloudLabelTemplateService _cloudLabelTemplateService;
        /// <summary>
        /// Read only in OnActivate, where the first setting in the collection alone decides whether
        /// the cloud template catalogue syncs.
        /// </summary>
        private readonly IStateMachine<TorrimexSetting> _settings;
        private readonly SettingsViewModel _settingsViewModel;
        private readonly ToastViewModel _toastViewModel;
        private string _printStatus;
        /// <summary>
        /// Guards the once-per-login start in OnActivate; OnDeactivate clears it on close, so the
        /// next login starts the queues again.
        /// </summary>
        private bool _loggedIn;

        public MainViewModel(MenuManagerViewModel menuManager,
            IEventAggregator eventAggregator,
            IWindowManager windowManager,
            ILogService logger,
            IOrderPrintWizardViewModelFactory orderPrintWizardFactory,
            IReconnectViewModelFactory reconnectFactory,
            IOrderExporter orderExporter,
            IPrintJobFactory printJobFactory,
            PrintQueueService printQueueService,
            ICloudLabelTemplateService cloudLabelTemplateService,
            IStateMachine<TorrimexSetting> settings,
            SettingsViewModel settingsViewModel)
        {
            MenuManager = menuManager;
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            _logger = logger;
            _orderPrintWizardFactory = orderPrintWizardFactory;
            _reconnectFactory = reconnectFactory;
            _orderExporter = orderExporter;
            _printJobFactory = printJobFactory;
            _printQueueService = printQueueService;
            _cloudLabelTemplateService = cloudLabelTemplateService;
            _settings = settings;
            // Queue errors take the same path as published error messages, so a connection-type
            // error raised by a queue also opens the reconnect dialog; Handle does its UI work
            // through Execute.OnUIThread, so the event may come from any thread.
            _printQueueService.PrintManagerError += (s, e) => Handle(new PrintAppErrorMessage(e.ExceptionType));
            // The sender is cast to IPrintManager, so only a print manager may raise this event;
            // e.g. printer P1 reporting 3 jobs shows "P1: 3 job(s) pending". The status always
            // holds whichever printer reported last.
            _printQueueService.JobListUpdated += (s, e) => PrintStatus = $"{((IPrintManager)s).PrinterName}: {e.JobCount} job(s) pending";
            _settingsViewModel = settingsViewModel;
            // Built here rather than injected, so each main window owns its own toast surface.
            _toastViewModel = new ToastViewModel(logger);
            DisplayName = "Melvetor Print";
            // Registers every IHandle<T> this class implements; messages published before this
            // call are not received.
            _eventAggregator.Subscribe(this);
            // The settings dialog is asked for through the messenger.
            this.Register<ShowDialogMessage>(m => Execute.OnUIThread(() => ShowDialog(m.Dialog)));
        }

        /// <summary>
        /// The menu of print jobs.
        /// </summary>
        public MenuManagerViewModel MenuManager { get; }

        /// <summary>
        /// The latest print queue message.
        /// </summary>
        public string PrintStatus
        {
            get => _printStatus;
            set
            {
                _printStatus = value;
                NotifyOfPropertyChange(nameof(PrintStatus));
            }
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            // Once a login (the window is activated again whenever it regains focus): the saved
            // print queues resume, the after-print work starts and the cloud templates sync.
            if (!_loggedIn)
            {
                _loggedIn = true;
                // Awaited before the settings are read, so the queues are already running when the
                // cloud sync starts.
                await _printQueueService.StartAsync();
                // With no saved setting, FirstOrDefault gives null and the sync is skipped.
                var setting = (await _settings.GetStateCollectionAsync()).FirstOrDefault();
                if (setting != null && (setting.UseSkuCloudTemplates || setting.UseOrderCloudTemplates))
                {
                    await _cloudLabelTemplateService.SyncLabelTemplateCatalogueAsync();
                }
            }
            // Runs on every activation, including focus changes, not only after login.
            await MenuManager.RefreshMenuAsync();
        }

        /// <summary>
        /// Opens the settings dialog and refreshes the menu afterwards.
        /// </summary>
        public async void ShowSettings()
        {
            // The window manager's ShowDialog is modal, so the menu refresh runs only after the
            // settings dialog has closed and sees the saved values.
            ShowDialog(Dialog.Settings);
            await MenuManager.RefreshMenuAsync();
        }

        /// <summary>
        /// Goes back to the menu.
        /// </summary>
        public void ShowMenu()
        {
            // Clearing the conductor's active item deactivates the current screen and leaves none
            // shown.
            ActivateItem(null);
        }

        /// <summary>
        /// Logs out: the login window comes back and this window closes (its queues stop).
        /// </summary>
        public void Logout()
        {
            // The login window is shown before this one closes; TryClose then triggers
            // OnDeactivate(true), which stops the queues and clears _loggedIn.
            _windowManager.ShowWindow(_loginViewModel);
            TryClose();
        }

        private void ShowDialog(Dialog dialog)
        {
            // Only Dialog.Settings opens anything; any other value is ignored without a message.
            switch (dialog)
            {
                case Dialog.Settings:
                    _windowManager.ShowDialog(_settingsViewModel);
                    break;
            }
        }

        public void Handle(MenuSelectionChangedMessage message)
        {
            // The conductor deactivates the previous screen before activating the new one.
            ActivateItem(message.ViewModel);
        }

        public void Handle(PrintOrderRequestMessage message)
        {
            // Modal: the handler does not return until the order print wizard closes.
            _windowManager.ShowDialog(_orderPrintWizardFactory.Create(message.Order));
        }

        public async void Handle(ExportOrderRequestMessage message)
        {
            // A missing order or export model is dropped with no toast or log.
            if (message.Order == null || message.ExportModel == null)
            {
                return;
            }
            try
            {
                await _orderExporter.ExportOrderAsync(message.Order.Id, message.ExportModel);
                ShowToast(ToastType.Success, "Export", $"Order {message.Order.CustomerOrderNumber} exported");
            }
            catch (Exception e)
            {
                _logger.LogMessage("Error exporting order", ErrorLevel.Error, e);
                ShowToast(ToastType.Error, "Export Error", e.Message);
            }
        }

        public void Handle(OrderDetailLoadMessage message)
        {
            MenuManager.ActivateOrderDetailView(message.OrderId);
        }

        public void Handle(PrintAppErrorMessage message)
        {
            // Every error is logged before it is dispatched, including the ones that lead to the
            // reconnect dialog.
            _logger.LogMessage($"Print app error: {message.ErrorType}", ErrorLevel.Error);
            switch (message.ErrorType)
            {
                case PrintAppErrorType.ServerDown:
                case PrintAppErrorType.ConnectionIssue:
                case PrintAppErrorType.Could_not_connect_to_server:
                    // The queues that stopped start again once the server is back.
                    Execute.OnUIThread(async () =>
                    {
                        // ShowDialog returns bool?; only an explicit true, given when
                        // ReconnectViewModel reaches the server, restarts the paused queues.
                        // Cancel (false) or closing the window (null) leaves them paused.
                        if (_windowManager.ShowDialog(_reconnectFactory.Create()) == true)
                        {
                            await _printQueueService.StartPausedQueuesAsync();
                        }
                    });
                    break;
                default:
                    // Any other error type is shown by its enum name with underscores turned into
                    // spaces, e.g. a value named A_B reads "A B".
                    ShowToast(ToastType.Error, "Error", message.ErrorType.ToString().Replace('_', ' '));
                    break;
            }
        }

        public void Handle(ToastMessage message)
        {
            ShowToast(message.Type, message.Title, message.Description);
        }

        public async void Handle(PrintSingleSerialTagMessage message)
        {
            // One label for the scanned serial number.
            message.Model.PrintQuantity = 1;
            // Writes the scanned serial into the model's print properties under the SerialNumber
            // data type. Both changes alter the message's own model in place before the job is
            // created from it.
            PrintPropertyExtensions.UpdateSgtinProperty(message.Model.PrintProperties, TemplateDataTypes.SerialNumber, message.SerialNumber);
            await QueuePrintModelAsync(message.Model);
        }

        public async void Handle(OrderBatchPrintAndCreateConfirmationMessage message)
        {
            // Models are fetched once and queued one after another. Each queueing is awaited so
            // the toasts keep their order, and one failure does not stop the rest, because both
            // queue methods report their errors instead of throwing.
            foreach (var printModel in await message.PrintListViewModel.GetPrintModelsAsync())
            {
                await QueuePrintModelAsync(printModel);
            }
        }

        public async void Handle(IPrintJob message)
        {
            // Jobs published ready-made, as from the order wizard and the print-from-file screen,
            // skip the job factory.
            await QueuePrintJobAsync(message);
        }

        private async Task QueuePrintModelAsync(PrintModel printModel)
        {
            // The factory may return null for a model; that case shows an error toast and queues
            // nothing.
            var printJob = _printJobFactory.Create(printModel);
            if (printJob == null)
            {
                ShowToast(ToastType.Error, "Print Error", $"Could not create a print job for {printModel.Name}");
                return;
            }
            await QueuePrintJobAsync(printJob);
        }

        /// <summary>
        /// Adds the job to its printer's queue.
        /// </summary>
        private async Task QueuePrintJobAsync(IPrintJob printJob)
        {
            try
            {
                // The success toast follows only a completed QueueAsync; e.g. quantity 5 of "Box"
                // on printer P1 reads "5 label(s) of Box queued on P1".
                await _printQueueService.QueueAsync(printJob);
                ShowToast(ToastType.Information, "Print", $"{printJob.PrintModel.PrintQuantity} label(s) of {printJob.PrintModel.Name} queued on {printJob.PrintModel.Printer}");
            }
            catch (Exception e)
            {
                _logger.LogMessage("Error queueing print job", ErrorLevel.Error, e);
                ShowToast(ToastType.Error, "Print Error", e.Message);
            }
        }

        private void ShowToast(ToastType type, string title, string description)
        {
            // Toasts are requested from queue events and await continuations, so the toast view
            // model is always updated on the UI thread.
            Execute.OnUIThread(() => _toastViewModel.ShowNotification(type, title, description));
        }

        protected override void OnDeactivate(bool close)
        {
            // Caliburn also deactivates without closing, e.g. when another window takes over; only
            // a real close stops the queues.
            if (close)
            {
                // Each queue saves its progress and stops; they resume at the next login.
                _loggedIn = false;
                // The stop is started but not awaited, so base deactivation goes ahead while the
                // queues are still saving.
                _ = _printQueueService.StopAsync();
            }
            base.OnDeactivate(close);
        }
    }
}
