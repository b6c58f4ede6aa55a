/*
 * Loads the configured printers once per view model, picks a starting printer and template, and on
 * validation writes the chosen pair back into the shared PrintModel. Choosing a printer reloads
 * the template list through the template service factory, filtered by the SKU and the printer
 * type, and resets the template to the first one. The start-up code therefore sets the printer
 * first and the template afterwards, so its choice is not overwritten.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.AssetPrintWizard
{
    /// <summary>
    /// Wizard step that picks the printer and the label template (of that printer's kind) for the
    /// print model; it starts on the SKU's default template, else the printer's, else the app's.
    /// </summary>
    public class TemplateSelectionViewModel : TorrimexWizardViewModelBase
    {
        /// <summary>
        /// Shared with the wizard that created this page; IsValid writes Printer and PrintTemplate
        /// into it, where the owning wizard can read them.
        /// </summary>
        private readonly PrintModel _printModel;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly IStateMachine<PrinterSettingModel> _printerConfig;
        private readonly IDefaultLabelTemplateService _defaultLabelTemplateService;
        private ObservableCollection<PrinterSettingModel> _printers = new ObservableCollection<PrinterSettingModel>();
        private ObservableCollection<TemplateWithImage> _templates = new ObservableCollection<TemplateWithImage>();
        private PrinterSettingModel _selectedPrinter;
        private TemplateWithImage _selectedTemplate;

        public TemplateSelectionViewModel(IWindowManager windowManager,
            ILogService logger,
            PrintModel printModel,
            ITemplateServiceFactory templateServiceFactory,
            IStateMachine<PrinterSettingModel> printerConfig,
            IDefaultLabelTemplateService defaultLabelTemplateService) : base(windowManager, logger)
        {
            _printModel = printModel;
            _templateServiceFactory = templateServiceFactory;
            _printerConfig = printerConfig;
            _defaultLabelTemplateService = defaultLabelTemplateService;
        }

        public override string PageName => "Template Selection";

        public ObservableCollection<PrinterSettingModel> Printers
        {
            get => _printers;
            set
            {
                _printers = value;
                NotifyOfPropertyChange(nameof(Printers));
            }
        }

        /// <summary>
        /// Changing the printer reloads the templates that fit it.
        /// </summary>
        public PrinterSettingModel SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                _selectedPrinter = value;
                NotifyOfPropertyChange(nameof(SelectedPrinter));
                LoadTemplates();
            }
        }

        public ObservableCollection<TemplateWithImage> Templates
        {
            get => _templates;
            set
            {
                _templates = value;
                NotifyOfPropertyChange(nameof(Templates));
            }
        }

        public TemplateWithImage SelectedTemplate
        {
            get => _selectedTemplate;
            set
            {
                _selectedTemplate = value;
                NotifyOfPropertyChange(nameof(SelectedTemplate));
            }
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            // Printers are loaded only on the first activation, so returning to this page keeps
            // the printer and template already chosen.
            if (Printers.Any())
            {
                return;
            }
            try
            {
                Printers = (await _printerConfig.GetStateCollectionAsync()).ToObservableCollection();
                string templatePath = null;
                if (_printModel.SkuSummary != null)
                {
                    // A SKU's own default template comes first; its printer is used only when the
                    // model names no printer.
                    var skuDefault = await _defaultLabelTemplateService.TryGetSkuDefaultLabelTemplateAsync(_printModel.SkuSummary.Id);
                    templatePath = skuDefault.Success ? skuDefault.Template?.TemplatePath : null;
                }
                // Printer choice is the model's printer, else the printer tied to the SKU's
                // default template, else the first configured one. For example, with no model
                // printer and a SKU template tied to a printer not in the list, the first printer
                // is selected.
                var printerName = _printModel.Printer
                    ?? (templatePath != null ? _defaultLabelTemplateService.TryGetPrinterForTemplate(templatePath) : null);
                // Setting SelectedPrinter runs LoadTemplates, which fills Templates and preselects
                // its first entry.
                SelectedPrinter = Printers.FirstOrDefault(p => p.Name == printerName) ?? Printers.FirstOrDefault();
                // Template order is the SKU default, then the model's existing template, then the
                // printer's default, then the app default.
                templatePath = templatePath ?? _printModel.PrintTemplate?.TemplatePath;
                if (templatePath == null && SelectedPrinter != null
                    && _defaultLabelTemplateService.TryGetPrinterDefaultLabelTemplate(SelectedPrinter.Name, out var printerDefault, out _))
                {
                    templatePath = printerDefault?.TemplatePath;
                }
                if (templatePath == null && _defaultLabelTemplateService.TryGetAppDefaultLabelTemplate(out var appDefault, out _))
                {
                    templatePath = appDefault?.TemplatePath;
                }
                // If the chosen path is not among the printer's templates, or none was found, the
                // first template from LoadTemplates stays selected.
                SelectedTemplate = Templates.FirstOrDefault(t => t.TemplatePath == templatePath) ?? SelectedTemplate;
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading printers and templates", ErrorLevel.Error, e);
                SetValidationFailedState("Unable to load printers or templates");
            }
        }

        private void LoadTemplates()
        {
            // With no printer the list is emptied and SelectedTemplate becomes null, which keeps
            // IsValid from passing.
            Templates = _selectedPrinter == null
                ? new ObservableCollection<TemplateWithImage>()
                : _templateServiceFactory.GetAvailableTemplates(_printModel.SkuSummary?.Id, _selectedPrinter.PrinterType).ToObservableCollection();
            SelectedTemplate = Templates.FirstOrDefault();
        }

        /// <summary>
        /// Valid with a printer and a template; both are written to the print model.
        /// </summary>
        internal override bool IsValid()
        {
            if (SelectedPrinter == null || SelectedTemplate == null)
            {
                SetValidationFailedState("Select a printer and a template");
                return false;
            }
            // Only a valid pair is written, so a failed check leaves the print model untouched.
            _printModel.Printer = SelectedPrinter.Name;
            _printModel.PrintTemplate = SelectedTemplate;
            return true;
        }
    }
}
