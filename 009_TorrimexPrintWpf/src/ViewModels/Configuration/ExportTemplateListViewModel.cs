using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.Services.Messaging.Message;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// The saved export templates. In select mode (a dialog) the picked template is moved first and
    /// the dialog closes with true; otherwise picking one publishes ExportTemplateSelectedMessage.
    /// Out of select mode (the settings window's tab) templates are also added, edited in
    /// ExportTemplateViewModel (a dialog, given a copy) and removed.
    /// </summary>
    public class ExportTemplateListViewModel : TorrimexViewModelBase
    {
        private readonly IStateMachine<ExportModel> _exportTemplateState;
        private readonly IEventAggregator _eventAggregator;
        private readonly Func<ExportModel, ExportTemplateViewModel> _exportTemplateFactory;
        private bool _selectMode;
        private ObservableCollection<ExportModel> _exportTemplates = new ObservableCollection<ExportModel>();
        private ExportModel _selectedExportTemplate;

        public ExportTemplateListViewModel(IWindowManager windowManager, ILogService logger,
            IStateMachine<ExportModel> exportTemplateState, IEventAggregator eventAggregator,
            Func<ExportModel, ExportTemplateViewModel> exportTemplateFactory) : base(windowManager, logger)
        {
            _exportTemplateState = exportTemplateState;
            _eventAggregator = eventAggregator;
            _exportTemplateFactory = exportTemplateFactory;
        }

        public override string PageName => "Export Templates";

        /// <summary>
        /// True when shown as a dialog to pick the template of an export.
        /// </summary>
        public bool SelectMode
        {
            get => _selectMode;
            set
            {
                _selectMode = value;
                NotifyOfPropertyChange(nameof(SelectMode));
                NotifyOfPropertyChange(nameof(IsEditable));
            }
        }

        /// <summary>
        /// True out of select mode, where templates are added, edited and removed.
        /// </summary>
        public bool IsEditable => !SelectMode;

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
                NotifyOfPropertyChange(nameof(CanEditExportTemplate));
                NotifyOfPropertyChange(nameof(CanRemoveExportTemplate));
            }
        }

        /// <summary>
        /// Out of select mode the list loads itself; in select mode the caller has loaded it.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();
            if (!SelectMode)
            {
                await LoadExportTemplatesAsync();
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

        public async void NewExportTemplate()
        {
            await EditAsync(ExportModel.GetNewExportModel());
        }

        public bool CanEditExportTemplate => SelectedExportTemplate != null;

        public async void EditExportTemplate()
        {
            await EditAsync(SelectedExportTemplate.DeepCopy());
        }

        public bool CanRemoveExportTemplate => SelectedExportTemplate != null;

        public async void RemoveExportTemplate()
        {
            try
            {
                var id = SelectedExportTemplate.Id;
                await _exportTemplateState.RemoveStateEntryAsync(x => x.Id == id);
                await LoadExportTemplatesAsync();
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error removing export template", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to remove the export template");
            }
        }

        /// <summary>
        /// Shows the template in its editor; the list is reloaded when it was saved.
        /// </summary>
        private async Task EditAsync(ExportModel exportModel)
        {
            if (ShowDialog(_exportTemplateFactory(exportModel), 600, 800))
            {
                await LoadExportTemplatesAsync();
            }
        }
    }
}
