/*
 * Holds one import mapping entry: a source property name, a key of any type, and the action to
 * apply. Each of these raises a change event when set.
 */
namespace Torrimex.Print.PrinterApi.Model
{
    public class ImportModelMap : TorrimexBindableModelBase
    {
        private string _sourceProperty;
        private object _key;
        private MapActionTypes _mapAction;
        public string SourceProperty
        {
            get => _sourceProperty;
            set
            {
                _sourceProperty = value;
                NotifyPropertyChanged(nameof(SourceProperty));
            }
        }
        /// <summary>
        /// Key is typed as object, so it can hold any value and its meaning depends on the code
        /// that reads it.
        /// </summary>
        public object Key
        {
            get => _key;
            set
            {
                _key = value;
                NotifyPropertyChanged(nameof(Key));
            }
        }
        public MapActionTypes MapAction
        {
            get => _mapAction;
            set
            {
                _mapAction = value;
                NotifyPropertyChanged(nameof(MapAction));
            }
        }
        /// <summary>
        /// Returns an instance with all defaults: null SourceProperty and Key, and the enum's
        /// default MapAction.
        /// </summary>
        public static ImportModelMap EmptyRecord()
        {
            return new ImportModelMap();
        }
    }
}
