using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// Edits one export template (its name, overage and sheet options and its columns) and saves
    /// it to the export templates that Export Order Tags offers. Opened as a dialog with the
    /// template to edit; Save closes with true, Cancel with false.
    /// </summary>
    public class ExportTemplateViewModel : TorrimexViewModelBase
    {
        private readonly IStateMachine<ExportModel> _exportTemplateState;
        private ExportMappedColumn _selectedMappedColumn;

        public ExportTemplateViewModel(IWindowManager windowManager, ILogService logger,
            IStateMachine<ExportModel> exportTemplateState, ExportModel exportModel) : base(windowManager, logger)
        {
            _exportTemplateState = exportTemplateState;
            ExportModel = exportModel;
            if (ExportModel.MappedColumns == null)
            {
                ExportModel.MappedColumns = new ObservableCollection<ExportMappedColumn>();
            }
            MappableFields = GetMappableFields();
        }

        public override string PageName => "Export Template";

        /// <summary>
        /// The template being edited; the view binds its name and flags directly.
        /// </summary>
        public ExportModel ExportModel { get; }

        /// <summary>
        /// The spreadsheet columns: a name and the field that fills it.
        /// </summary>
        public ObservableCollection<ExportMappedColumn> MappedColumns => ExportModel.MappedColumns;

        public ExportMappedColumn SelectedMappedColumn
        {
            get => _selectedMappedColumn;
            set
            {
                _selectedMappedColumn = value;
                NotifyOfPropertyChange(nameof(SelectedMappedColumn));
                NotifyOfPropertyChange(nameof(CanRemoveMappedColumn));
            }
        }

        /// <summary>
        /// The fields a column can show: the exported tag number, the order's fields and an order
        /// line's fields (the latter filled only for columns that belong to the SKU).
        /// </summary>
        public IList<ObjectFlatProperty> MappableFields { get; }

        /// <summary>
        /// What a column belongs to: nothing (the order), the SKU line or the order's extended
        /// properties.
        /// </summary>
        public IEnumerable<ExtendedPropertyBelongsTo?> BelongsToOptions { get; } = new ExtendedPropertyBelongsTo?[] { null, ExtendedPropertyBelongsTo.Sku, ExtendedPropertyBelongsTo.Order };

        public void NewMappedColumn()
        {
            var column = ExportMappedColumn.EmptyExportColumn();
            MappedColumns.Add(column);
            SelectedMappedColumn = column;
        }

        public bool CanRemoveMappedColumn => SelectedMappedColumn != null;

        public void RemoveMappedColumn()
        {
            MappedColumns.Remove(SelectedMappedColumn);
            SelectedMappedColumn = null;
        }

        /// <summary>
        /// Saves the template under its Id (added when new) and closes with true. Every column
        /// needs a name and a field.
        /// </summary>
        public async void SaveOrUpdate()
        {
            if (string.IsNullOrWhiteSpace(ExportModel.Name))
            {
                SetValidationFailedState("Enter a name for the export template");
                return;
            }
            if (MappedColumns.Any(c => string.IsNullOrWhiteSpace(c.ColumnName) || c.MappedField == null))
            {
                SetValidationFailedState("Every column needs a name and a field");
                return;
            }
            try
            {
                await _exportTemplateState.AddOrUpdateStateEntryAsync(x => x.Id == ExportModel.Id, ExportModel);
                TryClose(true);
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error saving export template", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to save the export template");
            }
        }

        public void Cancel()
        {
            TryClose(false);
        }

        /// <summary>
        /// The tag number, then the order's and an order line's fields (one per path), then any
        /// field a saved column holds that is not among them, so it still shows.
        /// </summary>
        private IList<ObjectFlatProperty> GetMappableFields()
        {
            var fields = new List<ObjectFlatProperty> { new ObjectFlatProperty("Tag Number", OrderExportConstants.EXPORT_TAGNUMBER) };
            fields.AddRange(typeof(OrderIntegrationDto).GetTypeInfo().Flatten());
            fields.AddRange(typeof(OrderIntegrationSkuDto).GetTypeInfo().Flatten());
            fields = fields.GroupBy(f => f.PropertyPath).Select(g => g.First()).ToList();
            foreach (var field in MappedColumns.Select(c => c.MappedField).Where(f => f != null))
            {
                if (!fields.Contains(field))
                {
                    fields.Add(field);
                }
            }
            return fields;
        }
    }
}
