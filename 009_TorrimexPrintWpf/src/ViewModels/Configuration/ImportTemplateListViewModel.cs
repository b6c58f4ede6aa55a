/*
 * Reads the mappings from the import-template state machine into ImportTemplates on every
 * activation and after each change. New and Edit hand a model to the editor created by the
 * injected factory; Remove deletes by id through the state machine and then reloads. The Can
 * properties follow the Caliburn.Micro guard convention for the matching actions, so they are
 * re-announced whenever the selection changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// The saved CSV import mappings (the ones Print From File offers): lists them, and adds,
    /// edits and removes them. A mapping is edited in ImportTemplateViewModel, shown as a dialog
    /// with a copy, so a cancelled edit leaves the saved mapping as it was.
    /// </summary>
    public class ImportTemplateListViewModel : TorrimexViewModelBase
    {
        private readonly IStateMachine<ImportModel> _importTemplateState;
        /// <summary>
        /// Builds the editor for a given mapping; the editor receives the model passed in, which is
        /// either new or a deep copy.
        /// </summary>
        private readonly Func<ImportModel, ImportTemplateViewModel> _importTemplateFactory;
        private ObservableCollection<ImportModel> _importTemplates = new ObservableCollection<ImportModel>();
        private ImportModel _selectedImportTemplate;

        public ImportTemplateListViewModel(IWindowManager windowManager, ILogService logger,
            IStateMachine<ImportModel> importTemplateState,
            Func<ImportModel, ImportTemplateViewModel> importTemplateFactory) : base(windowManager, logger)
        {
            _importTemplateState = importTemplateState;
            _importTemplateFactory = importTemplateFactory;
        }

        public override string PageName => "Import Templates";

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
                // Without these notices the Edit and Remove buttons would keep their enabled state
                // from the previous selection.
                NotifyOfPropertyChange(nameof(CanEditImportTemplate));
                NotifyOfPropertyChange(nameof(CanRemoveImportTemplate));
            }
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            await LoadImportTemplatesAsync();
        }

        /// <summary>
        /// Reloads the saved import mappings.
        /// </summary>
        public async Task LoadImportTemplatesAsync()
        {
            try
            {
                // The collection is replaced, so a selection that pointed into the old one no
                // longer belongs to the list.
                ImportTemplates = (await _importTemplateState.GetStateCollectionAsync()).ToObservableCollection();
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading import templates", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to load import templates");
            }
        }

        public async void NewImportTemplate()
        {
            // A new mapping starts from ImportModel.GetNewImportModel and goes through the same
            // editor as an edit.
            await EditAsync(ImportModel.GetNewImportModel());
        }

        public bool CanEditImportTemplate => SelectedImportTemplate != null;

        public async void EditImportTemplate()
        {
            // Reached only with a selection, as CanEditImportTemplate guards it.
            await EditAsync(SelectedImportTemplate.DeepCopy());
        }

        public bool CanRemoveImportTemplate => SelectedImportTemplate != null;

        public async void RemoveImportTemplate()
        {
            try
            {
                // The id is read before the await, so the removal predicate matches the mapping
                // that was selected when the call began.
                var id = SelectedImportTemplate.Id;
                await _importTemplateState.RemoveStateEntryAsync(x => x.Id == id);
                await LoadImportTemplatesAsync();
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error removing import template", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to remove the import template");
            }
        }

        /// <summary>
        /// Shows the mapping in its editor; the list is reloaded when it was saved.
        /// </summary>
        private async Task EditAsync(ImportModel importModel)
        {
            // A false result skips the reload, so a cancelled edit costs no round trip.
            if (ShowDialog(_importTemplateFactory(importModel), 600, 800))
            {
                await LoadImportTemplatesAsync();
            }
        }
    }
}
