/*
 * Turns a file into print jobs. The user picks an import type, a saved import mapping, a printer
 * and a template for that printer, and OnActivate loads the saved mappings and printers. Print
 * resolves a file import processor for the chosen type and passes it the file path and the chosen
 * settings. It publishes each job that comes back as an IPrintJob, which MainViewModel queues, and
 * writes a summary listing the failed rows. Choosing a printer always rebuilds the template list
 * and picks a template, so printer and template stay matched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Microsoft.Win32;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.WpfHelpers;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// Print from a CSV file: picks the file, the import mode and mapping, the printer and the
    /// template; each row becomes a print job (rows that fail are listed).
    /// </summary>
    public class PrintFromFileViewModel : TorrimexViewModelBase
    {
        private readonly IFileImportProcessorFactory _fileImportProcessorFactory;
        /// <summary>
        /// Saved import mappings, loaded on each activation.
        /// </summary>
        private readonly IStateMachine<ImportModel> _importTemplateState;
        /// <summary>
        /// Saved printer settings; each one's printer type and template path drive the template
        /// list.
        /// </summary>
        private readonly IStateMachine<PrinterSettingModel> _printerConfig;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly IEventAggregator _eventAggregator;
        private string _filePath;
        private FileImportTypeModel _selectedFileImportType;
        private ObservableCollection<ImportModel> _importTemplates = new ObservableCollection<ImportModel>();
        private ImportModel _selectedImportTemplate;
        private ObservableCollection<PrinterSettingModel> _printers = new ObservableCollection<PrinterSettingModel>();
        private PrinterSettingModel _selectedPrinter;
        private ObservableCollection<TemplateWithImage> _templates = new ObservableCollection<TemplateWithImage>();
        private TemplateWithImage _selectedTemplate;
        private string _resultMessage;

        public PrintFromFileViewModel(IWindowManager windowManager, ILogService logger,
            IFileImportProcessorFactory fileImportProcessorFactory,
            IStateMachine<ImportModel> importTemplateState,
            IStateMachine<PrinterSettingModel> printerConfig,
            ITemplateServiceFactory templateServiceFactory,
            IEventAggregator eventAggregator) : base(windowManager, logger)
        {
            _fileImportProcessorFactory = fileImportProcessorFactory;
            _importTemplateState = importTemplateState;
            _printerConfig = printerConfig;
            _templateServiceFactory = templateServiceFactory;
            _eventAggregator = eventAggregator;
            FileImportTypes = FileImportTypeModel.GetFileImportTypesForSelect();
            // First() throws if the import type list is empty, so the list must hold at least one
            // entry.
            _selectedFileImportType = FileImportTypes.First();
        }

        public override string PageName => "Print From File";

        public List<FileImportTypeModel> FileImportTypes { get; }

        public FileImportTypeModel SelectedFileImportType
        {
            get => _selectedFileImportType;
            set
            {
                _selectedFileImportType = value;
                NotifyOfPropertyChange(nameof(SelectedFileImportType));
            }
        }

        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                NotifyOfPropertyChange(nameof(FilePath));
            }
        }

        public ObservableCollection<ImportModel> ImportTemplates
        {
            get => _importTemplates;
            set
            {
                _importTemplates = value;
                NotifyOfPropertyChange(nameof(ImportTemplates));
            }
        }

        public ImportModel SelectedImportTemplate
        {
            get => _selectedImportTemplate;
            set
            {
                _selectedImportTemplate = value;
                NotifyOfPropertyChange(nameof(SelectedImportTemplate));
            }
        }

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
        /// Changing the printer lists the templates that fit it.
        /// </summary>
        public PrinterSettingModel SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                _selectedPrinter = value;
                NotifyOfPropertyChange(nameof(SelectedPrinter));
                // A null printer gives an empty list; otherwise the templates are filtered by the
                // printer's type, with null passed as the first filter.
                Templates = value == null
                    ? new ObservableCollection<TemplateWithImage>()
                    : _templateServiceFactory.GetAvailableTemplates(null, value.PrinterType).ToObservableCollection();
                // Prefers the template saved with the printer, falls back to the first one listed,
                // and gives null when there are none. E.g. a printer saved with path T2 and
                // templates T1, T2 selects T2; with a saved path not in the list, T1 is selected.
                SelectedTemplate = Templates.FirstOrDefault(t => t.TemplatePath == value?.TemplatePath) ?? Templates.FirstOrDefault();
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

        /// <summary>
        /// What the last import did.
        /// </summary>
        public string ResultMessage
        {
            get => _resultMessage;
            set
            {
                _resultMessage = value;
                NotifyOfPropertyChange(nameof(ResultMessage));
            }
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            try
            {
                // Mappings load before printers; if loading the mappings throws, the printers are
                // not loaded either.
                ImportTemplates = (await _importTemplateState.GetStateCollectionAsync()).ToObservableCollection();
                SelectedImportTemplate = ImportTemplates.FirstOrDefault();
                Printers = (await _printerConfig.GetStateCollectionAsync()).ToObservableCollection();
                // Setting the printer here also fills Templates and SelectedTemplate through its
                // setter.
                SelectedPrinter = Printers.FirstOrDefault();
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading import settings", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to load import settings");
            }
        }

        public void BrowseFile()
        {
            // CSV is the first filter entry; the second allows any file.
            var dialog = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*" };
            // ShowDialog returns bool?; a cancelled or closed dialog leaves FilePath unchanged.
            if (dialog.ShowDialog() == true)
            {
                FilePath = dialog.FileName;
            }
        }

        /// <summary>
        /// Reads the file with the chosen mode and mapping and queues its print jobs.
        /// </summary>
        public async void Print()
        {
            // File.Exists returns false for a null path, so a file never chosen fails validation
            // here, as does a file deleted after browsing.
            if (!File.Exists(FilePath) || SelectedImportTemplate == null || SelectedPrinter == null || SelectedTemplate == null)
            {
                SetValidationFailedState("Choose a file, an import mapping, a printer and a template");
                return;
            }
            try
            {
                using (new WaitCursor())
                {
                    // The printer is passed by name; the template and mapping are passed as the
                    // selected objects.
                    var input = new PrintFromFileInputModel
                    {
                        Printer = SelectedPrinter.Name,
                        PrintTemplate = SelectedTemplate,
                        ImportTemplate = SelectedImportTemplate
                    };
                    // The processor is resolved on every print from the import type selected at
                    // that moment.
                    var result = await _fileImportProcessorFactory.Resolve(SelectedFileImportType.FileImportType)
                        .GeneratePrintJobsAsync(input, FilePath);
                    // Jobs are published one by one; MainViewModel queues each and shows its own
                    // toast.
                    foreach (var printJob in result.ResultJobs)
                    {
                        _eventAggregator.PublishOnCurrentThread(printJob);
                    }
                    // The count is of jobs produced, not printed, followed by one line per failed
                    // row; e.g. 2 jobs and row 5 failing with "Missing SKU" gives "2 print job(s)
                    // queued\r\nRow 5: Missing SKU".
                    ResultMessage = $"{result.ResultJobs.Count} print job(s) queued"
                        + string.Concat(result.ErrorRows.Select(r => $"\r\nRow {r.Key}: {r.Value}"));
                }
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error printing from file", ErrorLevel.Error, e);
                // The exception message replaces the summary and is also shown as a toast.
                ResultMessage = e.Message;
                CreateToastNotification(ToastType.Error, "Import Error", e.Message);
            }
        }
    }
}
