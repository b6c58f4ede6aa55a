/*
 * Holds a named export definition as a bindable model. Each property setter raises a change event
 * on every assignment, even when the value is the same. The factory seeds a new model with one
 * blank column.
 */
using System.Collections.ObjectModel;
using System;

namespace Torrimex.Print.PrinterApi.Model
{
    public class ExportModel : TorrimexBindableModelBase
    {
        private string _name;
        private bool _includeOverages;
        private bool _singleSpreadsheet;
        private ObservableCollection<ExportMappedColumn> _mappedColumns;

        /// <summary>
        /// Id is a plain auto property, so changing it raises no change event.
        /// </summary>
        public Guid Id { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        public bool IncludeOverages
        {
            get => _includeOverages;
            set
            {
                _includeOverages = value;
                NotifyPropertyChanged(nameof(IncludeOverages));
            }
        }

        public bool SingleSpreadsheet
        {
            get => _singleSpreadsheet;
            set
            {
                _singleSpreadsheet = value;
                NotifyPropertyChanged(nameof(SingleSpreadsheet));
            }
        }

        public ObservableCollection<ExportMappedColumn> MappedColumns
        {
            get => _mappedColumns;
            set
            {
                _mappedColumns = value;
                NotifyPropertyChanged(nameof(MappedColumns));
            }
        }

        /// <summary>
        /// Gives a fresh id, an empty name rather than null, and exactly one blank column, so an
        /// editor has a row to fill in. IncludeOverages and SingleSpreadsheet keep their default of
        /// false.
        /// </summary>
        public static ExportModel GetNewExportModel()
        {
            return new ExportModel
            {
                Id = Guid.NewGuid(),
                Name = "",
                MappedColumns = new ObservableCollection<ExportMappedColumn> { ExportMappedColumn.EmptyExportColumn() }
            };
        }
    }
}
