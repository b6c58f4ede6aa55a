/*
 * Holds a named import definition: how columns are mapped, whether all fields pass through, and a
 * list of per-field mappings that can be observed.
 */
using System;

namespace Torrimex.Print.PrinterApi.Model
{
    public class ImportModel : TorrimexBindableModelBase
    {
        private string _name;
        private ImportColumnMapperTypes _columnMapper;
        private TrulyObservableCollection<ImportModelMap> _mappedProperties;

        public Guid Id { get; set; }
        public bool PassThroughAllFields { get; set; }
        /// <summary>
        /// PassThroughAllFields and ImportTemplateFor are plain auto properties, so they raise no
        /// change events.
        /// </summary>
        public ImportTemplateFor ImportTemplateFor { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        public ImportColumnMapperTypes ColumnMapper
        {
            get => _columnMapper;
            set
            {
                _columnMapper = value;
                NotifyPropertyChanged(nameof(ColumnMapper));
            }
        }

        /// <summary>
        /// The getter never returns null; on first read it creates an empty collection. That lazy
        /// creation raises no notification, and only an explicit set does.
        /// </summary>
        public TrulyObservableCollection<ImportModelMap> MappedProperties
        {
            get
            {
                if (_mappedProperties == null)
                {
                    _mappedProperties = new TrulyObservableCollection<ImportModelMap>();
                }
                return _mappedProperties;
            }
            set
            {
                _mappedProperties = value;
                NotifyPropertyChanged(nameof(MappedProperties));
            }
        }

        /// <summary>
        /// Only Id is set here, so Name stays null and MappedProperties is created on first access.
        /// </summary>
        public static ImportModel GetNewImportModel()
        {
            return new ImportModel
            {
                Id = Guid.NewGuid(),
            };
        }

        /// <summary>
        /// Returning Name lets list controls show the model by name; the result is null until a
        /// name is assigned.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
