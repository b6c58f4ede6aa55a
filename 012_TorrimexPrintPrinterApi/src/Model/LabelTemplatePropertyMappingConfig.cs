/*
 * Groups the property mappings for one template path into a bindable config with its own Guid.
 * Each setter raises a change event on every assignment.
 */
using System.Collections.ObjectModel;

namespace Torrimex.Print.PrinterApi.Model
{
    public class LabelTemplatePropertyMappingConfig : TorrimexBindableModelBase
    {
        private string _templatePath;
        /// <summary>
        /// Created up front, so PropertyMappings is never null on a new config; the
        /// ObservableCollection itself reports item additions and removals.
        /// </summary>
        private ObservableCollection<LabelTemplatePropertyMapping> _propertyMappings = new ObservableCollection<LabelTemplatePropertyMapping>();

        public System.Guid Id { get; set; }

        public string TemplatePath
        {
            get => _templatePath;
            set
            {
                _templatePath = value;
                NotifyPropertyChanged(nameof(TemplatePath));
            }
        }

        public ObservableCollection<LabelTemplatePropertyMapping> PropertyMappings
        {
            get => _propertyMappings;
            set
            {
                _propertyMappings = value;
                NotifyPropertyChanged(nameof(PropertyMappings));
            }
        }

        /// <summary>
        /// Each new config gets a fresh id; deserializing a config can then overwrite it through
        /// the public setter.
        /// </summary>
        public LabelTemplatePropertyMappingConfig()
        {
            Id = System.Guid.NewGuid();
        }
    }
}
