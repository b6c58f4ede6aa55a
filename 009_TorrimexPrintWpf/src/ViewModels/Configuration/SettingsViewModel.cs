using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Ioc;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.WpfHelpers;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Messaging.Messages;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// The settings window: general settings (place, menu options, default printer and template,
    /// item query definitions), the printers and their templates, the barcode scanner, and the
    /// configuration screens on their own tabs (file import, export templates, overage, label
    /// template property mapping, label replication), which save themselves. Save writes the
    /// settings, brings the cloud label templates up to date when they are used, and tells the
    /// screens the settings changed; Cancel leaves the stored settings as they were.
    /// </summary>
    public class SettingsViewModel : TorrimexViewModelBase
    {
        private readonly IStateMachine<TorrimexSetting> _torrimexConfig;
        private readonly IStateMachine<PrinterSettingModel> _printerConfig;
        private readonly IStateMachine<BarcodeScannerSetting> _scannerConfig;
        private readonly ISelectDialogViewModelFactory _selectDialogFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly MenuManagerViewModel _menuManager;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly ICloudLabelTemplateService _cloudLabelTemplateService;
        private readonly Func<QueryDefinitionType, QueryDefinitionViewModel> _queryDefinitionFactory;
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
            OverageSettingsViewModel overageSettings,
            ImportTemplateSettingViewModel importTemplateSetting,
            ExportTemplateListViewModel exportTemplateList,
            LabelTemplatePropertyMappingViewModel labelTemplatePropertyMapping,
            ITemplateServiceFactory templateServiceFactory,
            ICloudLabelTemplateService cloudLabelTemplateService,
            Func<QueryDefinitionType, QueryDefinitionViewModel> queryDefinitionFactory) : base(windowManager, logger)
        {
            LabelReplication = labelReplication;
            OverageSettings = overageSettings;
            ImportTemplateSetting = importTemplateSetting;
            ExportTemplateList = exportTemplateList;
            LabelTemplatePropertyMapping = labelTemplatePropertyMapping;
            _templateServiceFactory = templateServiceFactory;
            _cloudLabelTemplateService = cloudLabelTemplateService;
            _queryDefinitionFactory = queryDefinitionFactory;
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
        /// The file import settings (the CSV import mappings), shown on their own tab.
        /// </summary>
        public ImportTemplateSettingViewModel ImportTemplateSetting { get; }

        /// <summary>
        /// The export templates (CSV export mapping), shown on their own tab out of select mode.
        /// </summary>
        public ExportTemplateListViewModel ExportTemplateList { get; }

        /// <summary>
        /// The label template property mapping, shown on its own tab.
        /// </summary>
        public LabelTemplatePropertyMappingViewModel LabelTemplatePropertyMapping { get; }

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
                NotifyOfPropertyChange(nameof(PrinterTemplatePath));
            }
        }

        /// <summary>
        /// The selected printer's template (chosen in ChoosePrinterTemplate).
        /// </summary>
        public string PrinterTemplatePath => SelectedPrinter?.TemplatePath;

        /// <summary>
        /// The default template, used with the default printer (chosen in ChooseDefaultTemplate).
        /// </summary>
        public string DefaultTemplatePath => Setting?.SelectedTemplate;

        /// <summary>
        /// How many conditions the item query definition has (edited in EditItemQueryDefinition).
        /// </summary>
        public string ItemQueryDefinitionText => $"{Setting?.ItemQueryDefinition?.Count ?? 0} condition(s)";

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
            ScreenExtensions.TryActivate(ImportTemplateSetting);
            ExportTemplateList.SelectMode = false;
            ScreenExtensions.TryActivate(ExportTemplateList);
            ScreenExtensions.TryActivate(LabelTemplatePropertyMapping);
            // The tabs edit copies of the stored settings: Save stores them, Cancel drops them.
            Setting = (await _torrimexConfig.GetStateCollectionAsync()).FirstOrDefault()?.DeepCopy() ?? new TorrimexSetting();
            NotifyOfPropertyChange(nameof(DefaultTemplatePath));
            NotifyOfPropertyChange(nameof(ItemQueryDefinitionText));
            ScannerSetting = (await _scannerConfig.GetStateCollectionAsync()).FirstOrDefault()?.DeepCopy() ?? new BarcodeScannerSetting();
            Printers = (await _printerConfig.GetStateCollectionAsync()).Select(p => p.DeepCopy()).ToObservableCollection();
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

        /// <summary>
        /// Picks the selected printer's template among those its driver can print; Clear leaves it
        /// without one.
        /// </summary>
        public void ChoosePrinterTemplate()
        {
            if (SelectedPrinter == null)
            {
                return;
            }
            var templates = _templateServiceFactory.GetAvailableTemplates(null, SelectedPrinter.PrinterType);
            var dialog = new PrinterTemplateSelectionViewModel(WindowManager, Logger, templates, SelectedPrinter.Name, SelectedPrinter.TemplatePath);
            if (ShowDialog(dialog))
            {
                SelectedPrinter.TemplatePath = dialog.SelectedTemplate?.TemplatePath;
                NotifyOfPropertyChange(nameof(PrinterTemplatePath));
            }
        }

        /// <summary>
        /// Picks the default template among those the default printer's driver can print (all
        /// templates when no default printer is chosen); Clear leaves none.
        /// </summary>
        public void ChooseDefaultTemplate()
        {
            var printer = Printers.FirstOrDefault(p => p.Name == Setting.SelectedPrinter);
            var templates = printer == null
                ? _templateServiceFactory.GetAvailableTemplates(null)
                : _templateServiceFactory.GetAvailableTemplates(null, printer.PrinterType);
            var dialog = new PrinterTemplateSelectionViewModel(WindowManager, Logger, templates, printer?.Name ?? "Default", Setting.SelectedTemplate);
            if (ShowDialog(dialog))
            {
                Setting.SelectedTemplate = dialog.SelectedTemplate?.TemplatePath;
                NotifyOfPropertyChange(nameof(DefaultTemplatePath));
            }
        }

        /// <summary>
        /// Edits a copy of the item query definition; the rows the dialog hands back on save
        /// become the setting, written with the others on Save.
        /// </summary>
        public void EditItemQueryDefinition()
        {
            var dialog = _queryDefinitionFactory(QueryDefinitionType.Item);
            dialog.QueryDefinitionList = (Setting.ItemQueryDefinition ?? new List<QueryDefinition>()).Select(q => q.Clone()).ToObservableCollection();
            if (ShowDialog(dialog))
            {
                Setting.ItemQueryDefinition = dialog.QueryDefinitionList.ToList();
                NotifyOfPropertyChange(nameof(ItemQueryDefinitionText));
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
                await SyncCloudTemplatesAsync();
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

        /// <summary>
        /// With SKU or order cloud templates in use, brings the cloud label templates up to date
        /// with the saved settings.
        /// </summary>
        private async Task SyncCloudTemplatesAsync()
        {
            if (!Setting.UseSkuCloudTemplates && !Setting.UseOrderCloudTemplates)
            {
                return;
            }
            using (new WaitCursor())
            {
                if (!await _cloudLabelTemplateService.SyncLabelTemplateCatalogueAsync())
                {
                    CreateToastNotification(ToastType.Warning, "Cloud templates", "Unable to update the cloud label templates");
                }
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
            ScreenExtensions.TryDeactivate(ImportTemplateSetting, close);
            ScreenExtensions.TryDeactivate(ExportTemplateList, close);
            ScreenExtensions.TryDeactivate(LabelTemplatePropertyMapping, close);
            base.OnDeactivate(close);
        }
    }
}
