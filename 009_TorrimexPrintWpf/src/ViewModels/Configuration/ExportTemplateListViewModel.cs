using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.Services.Messaging.Message;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// The saved export templates. In select mode (a dialog) the picked template is moved first and
    /// the dialog closes with true; otherwise picking one publishes ExportTemplateSelectedMessage.
    /// </summary>
    public class ExportTemplateListViewModel : TorrimexViewModelBase
    {
        private readonly IStateMachine<ExportModel> _exportTemplateState;
        private readonly IEventAggregator _eventAggregator;
        private ObservableCollection<ExportModel> _exportTemplates = new ObservableCollection<ExportModel>();
        private ExportModel _selectedExportTemplate;

        public ExportTemplateListViewModel(IWindowManager windowManager, ILogService logger,
            IStateMachine<ExportModel> exportTemplateState, IEventAggregator eventAggregator) : base(windowManager, logger)
        {
            _exportTemplateState = exportTemplateState;
            _eventAggregator = eventAggregator;
        }

        public override string PageName => "Export Templates";

        /// <summary>
        /// True when shown as a dialog to pick the template of an export.
        /// </summary>
        public bool SelectMode { get; set; }

        public ObservableCollection<ExportModel> ExportTemplates
        {
            get => _exportTemplates;
            set
            {
                _exportTemplates = value;
                NotifyOfPropertyChange(nameof(ExportTemplates));
            }
        }

        public ExportModel SelectedExportTemplate
        {
            get => _selectedExportTemplate;
            set
            {
                _selectedExportTemplate = value;
                NotifyOfPropertyChange(nameof(SelectedExportTemplate));
                NotifyOfPropertyChange(nameof(CanSelect));
            }
        }

        /// <summary>
        /// Reloads the saved export templates.
        /// </summary>
        public async Task LoadExportTemplatesAsync()
        {
            try
            {
                ExportTemplates = (await _exportTemplateState.GetStateCollectionAsync()).ToObservableCollection();
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading export templates", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to load export templates");
            }
        }

        public bool CanSelect => SelectedExportTemplate != null;

        public void Select()
        {
            if (SelectMode)
            {
                ExportTemplates.Move(ExportTemplates.IndexOf(SelectedExportTemplate), 0);
                TryClose(true);
                return;
            }
            _eventAggregator.PublishOnCurrentThread(new ExportTemplateSelectedMessage { ExportTemplate = SelectedExportTemplate });
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
