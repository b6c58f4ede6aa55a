using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// Edits one CSV import mapping (its name, how columns are found, which print it is for and
    /// its mapped columns) and saves it to the import mappings that Print From File reads. Opened
    /// as a dialog with the mapping to edit; Save closes with true, Cancel with false.
    /// </summary>
    public class ImportTemplateViewModel : TorrimexViewModelBase
    {
        private readonly IStateMachine<ImportModel> _importTemplateState;
        private ImportModelMap _selectedMappedProperty;

        public ImportTemplateViewModel(IWindowManager windowManager, ILogService logger,
            IStateMachine<ImportModel> importTemplateState, ImportModel importModel) : base(windowManager, logger)
        {
            _importTemplateState = importTemplateState;
            ImportModel = importModel;
        }

        public override string PageName => "Import Template";

        /// <summary>
        /// The mapping being edited; the view binds its name, column mapper, print type and
        /// pass-through flag directly.
        /// </summary>
        public ImportModel ImportModel { get; }

        public IEnumerable<ImportColumnMapperTypes> ColumnMapperTypes => Enum.GetValues(typeof(ImportColumnMapperTypes)).Cast<ImportColumnMapperTypes>();

        public IEnumerable<ImportTemplateFor> ImportTemplateForTypes => Enum.GetValues(typeof(ImportTemplateFor)).Cast<ImportTemplateFor>();

        /// <summary>
        /// The mapped columns: the file column (Key), the field it feeds (SourceProperty) and what
        /// is done with it (MapAction).
        /// </summary>
        public TrulyObservableCollection<ImportModelMap> MappedProperties => ImportModel.MappedProperties;

        public ImportModelMap SelectedMappedProperty
        {
            get => _selectedMappedProperty;
            set
            {
                _selectedMappedProperty = value;
                NotifyOfPropertyChange(nameof(SelectedMappedProperty));
                NotifyOfPropertyChange(nameof(CanRemoveMappedProperty));
            }
        }

        public void NewMappedProperty()
        {
            var mappedProperty = ImportModelMap.EmptyRecord();
            MappedProperties.Add(mappedProperty);
            SelectedMappedProperty = mappedProperty;
        }

        public bool CanRemoveMappedProperty => SelectedMappedProperty != null;

        public void RemoveMappedProperty()
        {
            MappedProperties.Remove(SelectedMappedProperty);
            SelectedMappedProperty = null;
        }

        /// <summary>
        /// Saves the mapping under its Id (added when new) and closes with true. A mapping needs a
        /// name and a column key on every row.
        /// </summary>
        public async void SaveOrUpdate()
        {
            if (string.IsNullOrWhiteSpace(ImportModel.Name))
            {
                SetValidationFailedState("Enter a name for the import template");
                return;
            }
            if (MappedProperties.Any(m => string.IsNullOrWhiteSpace(m.Key?.ToString())))
            {
                SetValidationFailedState("Every mapped column needs a column key");
                return;
            }
            try
            {
                await _importTemplateState.AddOrUpdateStateEntryAsync(x => x.Id == ImportModel.Id, ImportModel);
                TryClose(true);
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error saving import template", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to save the import template");
            }
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
