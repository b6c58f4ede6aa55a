using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Ioc;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Messaging.Messages;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// The settings window: general settings (place, menu options, default printer), the printers
    /// and the barcode scanner. Save writes them and tells the screens they changed.
    /// </summary>
    public class SettingsViewModel : TorrimexViewModelBase
    {
        private readonly IStateMachine<TorrimexSetting> _torrimexConfig;
        private readonly IStateMachine<PrinterSettingModel> _printerConfig;
        private readonly IStateMachine<BarcodeScannerSetting> _scannerConfig;
        private readonly ISelectDialogViewModelFactory _selectDialogFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly MenuManagerViewModel _menuManager;
        private TorrimexSetting _setting;
        private BarcodeScannerSetting _scannerSetting;
        private ObservableCollection<PrinterSettingModel> _printers = new ObservableCollection<PrinterSettingModel>();
        private PrinterSettingModel _selectedPrinter;
        private ObservableCollection<PrintMenuOption> _menuOptions = new ObservableCollection<PrintMenuOption>();
        private string _placeName;

        public SettingsViewModel(IWindowManager windowManager, ILogService logger,
            IStateMachine<TorrimexSetting> torrimexConfig,
            IStateMachine<PrinterSettingModel> printerConfig,
            IStateMachine<BarcodeScannerSetting> scannerConfig,
            ISelectDialogViewModelFactory selectDialogFactory,
            IEventAggregator eventAggregator,
            MenuManagerViewModel menuManager,
            LabelReplicationViewModel labelReplication,
            OverageSettingsViewModel overageSettings) : base(windowManager, logger)
        {
            LabelReplication = labelReplication;
            OverageSettings = overageSettings;
            _torrimexConfig = torrimexConfig;
            _printerConfig = printerConfig;
            _scannerConfig = scannerConfig;
            _selectDialogFactory = selectDialogFactory;
            _eventAggregator = eventAggregator;
            _menuManager = menuManager;
        }

        public override string PageName => "Settings";

        /// <summary>
        /// The label replication screen, shown on its own tab.
        /// </summary>
        public LabelReplicationViewModel LabelReplication { get; }

        /// <summary>
        /// The export overage screen, shown on its own tab.
        /// </summary>
        public OverageSettingsViewModel OverageSettings { get; }

        /// <summary>
        /// The general settings being edited.
        /// </summary>
        public TorrimexSetting Setting
        {
            get => _setting;
            set
            {
                _setting = value;
                NotifyOfPropertyChange(nameof(Setting));
            }
        }

        public BarcodeScannerSetting ScannerSetting
        {
            get => _scannerSetting;
            set
            {
                _scannerSetting = value;
                NotifyOfPropertyChange(nameof(ScannerSetting));
            }
        }

        public IEnumerable<BarcodeScannerType> ScannerTypes => Enum.GetValues(typeof(BarcodeScannerType)).Cast<BarcodeScannerType>();

        public IEnumerable<PrinterDriverType> PrinterDriverTypes => Enum.GetValues(typeof(PrinterDriverType)).Cast<PrinterDriverType>();

        public IEnumerable<PrinterCommsType> PrinterCommsTypes => Enum.GetValues(typeof(PrinterCommsType)).Cast<PrinterCommsType>();

        public string[] ComPorts => SerialPort.GetPortNames();

        public ObservableCollection<PrinterSettingModel> Printers
        {
            get => _printers;
            set
            {
                _printers = value;
                NotifyOfPropertyChange(nameof(Printers));
            }
        }

        public PrinterSettingModel SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                _selectedPrinter = value;
                NotifyOfPropertyChange(nameof(SelectedPrinter));
            }
        }

        /// <summary>
        /// The print menu's options; unticked ones are hidden.
        /// </summary>
        public ObservableCollection<PrintMenuOption> MenuOptions
        {
            get => _menuOptions;
            set
            {
                _menuOptions = value;
                NotifyOfPropertyChange(nameof(MenuOptions));
            }
        }

        /// <summary>
        /// The place new items are created at (picked in SelectPlace).
        /// </summary>
        public string PlaceName
        {
            get => _placeName;
            set
            {
                _placeName = value;
                NotifyOfPropertyChange(nameof(PlaceName));
            }
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            ScreenExtensions.TryActivate(LabelReplication);
            ScreenExtensions.TryActivate(OverageSettings);
            Setting = (await _torrimexConfig.GetStateCollectionAsync()).FirstOrDefault() ?? new TorrimexSetting();
            ScannerSetting = (await _scannerConfig.GetStateCollectionAsync()).FirstOrDefault() ?? new BarcodeScannerSetting();
            Printers = (await _printerConfig.GetStateCollectionAsync()).ToObservableCollection();
            PlaceName = Setting.PrinterPlaceId == Guid.Empty ? "None" : Setting.PrinterPlaceId.ToString();
            MenuOptions = _menuManager.MenuOptions
                .Select(o => new PrintMenuOption(null, Setting.PrintMenuList?.FirstOrDefault(m => m.Id == o.Id)?.IsSelected ?? true) { Id = o.Id, Name = o.Text })
                .ToObservableCollection();
        }

        /// <summary>
        /// Picks the place items are created at.
        /// </summary>
        public void SelectPlace()
        {
            var dialog = _selectDialogFactory.Create(SelectDialogViewModelType.Places);
            if (ShowDialog(dialog) && dialog.SelectedItem != null)
            {
                Setting.PrinterPlaceId = dialog.SelectedItem.Id;
                PlaceName = dialog.SelectedItem.Name;
            }
        }

        public void AddPrinter()
        {
            var printer = new PrinterSettingModel { Name = $"Printer {Printers.Count + 1}", PrinterType = PrinterDriverType.Mock };
            Printers.Add(printer);
            SelectedPrinter = printer;
        }

        public void RemovePrinter()
        {
            if (SelectedPrinter != null)
            {
                Printers.Remove(SelectedPrinter);
            }
        }

        /// <summary>
        /// Saves every setting, then tells the screens and the scanners that they changed.
        /// </summary>
        public async void Save()
        {
            try
            {
                Setting.PrintMenuList = MenuOptions.ToList();
                await _torrimexConfig.SetStateCollection(new List<TorrimexSetting> { Setting });
                await _printerConfig.SetStateCollection(Printers.ToList());
                await _scannerConfig.SetStateCollection(new List<BarcodeScannerSetting> { ScannerSetting });
                new BarcodeSettingsChangedMessage().Send();
                _eventAggregator.PublishOnCurrentThread(new TorrimexConfigurationChangedMessage());
                TryClose(true);
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error saving settings", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to save settings");
            }
        }

        public void Cancel()
        {
            TryClose(false);
        }

        protected override void OnDeactivate(bool close)
        {
            ScreenExtensions.TryDeactivate(LabelReplication, close);
            ScreenExtensions.TryDeactivate(OverageSettings, close);
            base.OnDeactivate(close);
        }
    }
}
