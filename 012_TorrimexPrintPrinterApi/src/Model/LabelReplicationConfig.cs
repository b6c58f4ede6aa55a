/*
 * Describes how one master template is printed as several labels: whether the original is
 * included, and a list of extra labels, each holding named property overrides stored as JSON text.
 * Every setter raises a change event only when the new value differs. Strings compare by value and
 * collections by reference. Each config and each label definition gets a new Guid in its
 * constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torrimex.Print.PrinterApi.Model
{
    public class LabelReplicationConfig : TorrimexBindableModelBase
    {
        private string _templateFilePath;
        /// <summary>
        /// Defaults to true, so a new config prints the original label unless this is turned off.
        /// </summary>
        private bool _includeOriginalLabel = true;
        /// <summary>
        /// Created up front, so CustomLabels is never null on a new config.
        /// </summary>
        private ObservableCollection<CustomLabelDefinition> _customLabels = new ObservableCollection<CustomLabelDefinition>();

        public System.Guid Id { get; set; }

        /// <summary>
        /// Path to the master .btw template file
        /// </summary>
        public string TemplateFilePath
        {
            get => _templateFilePath;
            set
            {
                // String inequality compares content, so setting the same path again raises no
                // event.
                if (_templateFilePath != value)
                {
                    _templateFilePath = value;
                    NotifyPropertyChanged(nameof(TemplateFilePath));
                }
            }
        }

        /// <summary>
        /// Whether to print the original label as part of replication
        /// </summary>
        public bool IncludeOriginalLabel
        {
            get => _includeOriginalLabel;
            set
            {
                if (_includeOriginalLabel != value)
                {
                    _includeOriginalLabel = value;
                    NotifyPropertyChanged(nameof(IncludeOriginalLabel));
                }
            }
        }

        /// <summary>
        /// Additional custom labels to print with property overrides
        /// </summary>
        public ObservableCollection<CustomLabelDefinition> CustomLabels
        {
            get => _customLabels;
            set
            {
                // This check compares references, so assigning a different collection with the
                // same items still notifies.
                if (_customLabels != value)
                {
                    _customLabels = value;
                    NotifyPropertyChanged(nameof(CustomLabels));
                }
            }
        }

        /// <summary>
        /// Id is a plain auto property; it is set here once and changing it later raises no event.
        /// </summary>
        public LabelReplicationConfig()
        {
            Id = System.Guid.NewGuid();
        }
    }

    public class CustomLabelDefinition : TorrimexBindableModelBase
    {
        private string _labelName;
        /// <summary>
        /// Starts as an empty list so overrides can be added right away. A List raises no change
        /// events when items are added or removed; only replacing the whole list raises one.
        /// </summary>
        private List<LabelPropertyOverride> _propertyOverrides = new List<LabelPropertyOverride>();

        public System.Guid Id { get; set; }

        /// <summary>
        /// Display name for this custom label (e.g., "Barcode Label", "Promotion Flag")
        /// </summary>
        public string LabelName
        {
            get => _labelName;
            set
            {
                if (_labelName != value)
                {
                    _labelName = value;
                    NotifyPropertyChanged(nameof(LabelName));
                }
            }
        }

        /// <summary>
        /// List of property overrides that will be applied to the template
        /// for this custom label. Properties not listed here will use their original values.
        /// </summary>
        public List<LabelPropertyOverride> PropertyOverrides
        {
            get => _propertyOverrides;
            set
            {
                if (_propertyOverrides != value)
                {
                    _propertyOverrides = value;
                    NotifyPropertyChanged(nameof(PropertyOverrides));
                }
            }
        }

        public CustomLabelDefinition()
        {
            // Gives every definition, including one from the Empty factory, its own Guid.
            Id = System.Guid.NewGuid();
        }

        /// <summary>
        /// Returns a new definition with a fresh id, a null name and no overrides.
        /// </summary>
        public static CustomLabelDefinition EmptyCustomLabelDefinition()
        {
            return new CustomLabelDefinition();
        }
    }

    public class LabelPropertyOverride : TorrimexBindableModelBase
    {
        private string _propertyName;
        /// <summary>
        /// Holds JSON text meant to match LabelTemplatePropertyMappingCustomFormat.
        /// </summary>
        private string _formatDefinition;

        /// <summary>
        /// The template property name to override (e.g., "LINE1", "LINE2")
        /// </summary>
        public string PropertyName
        {
            get => _propertyName;
            set
            {
                if (_propertyName != value)
                {
                    _propertyName = value;
                    NotifyPropertyChanged(nameof(PropertyName));
                }
            }
        }

        /// <summary>
        /// The format definition JSON string for this property override.
        /// </summary>
        public string FormatDefinition
        {
            get => _formatDefinition;
            set
            {
                if (_formatDefinition != value)
                {
                    _formatDefinition = value;
                    NotifyPropertyChanged(nameof(FormatDefinition));
                    // IndentedFormatDefinition is derived from this field, so it is also announced
                    // to keep bound views in step.
                    NotifyPropertyChanged(nameof(IndentedFormatDefinition));
                }
            }
        }

        /// <summary>
        /// Pretty-printed version for display purposes
        /// </summary>
        public string IndentedFormatDefinition
        {
            get
            {
                try
                {
                    // The text goes through the typed class and back, so only that class's members
                    // appear in the indented result.
                    var deserializedFormat = Newtonsoft.Json.JsonConvert.DeserializeObject<LabelTemplatePropertyMappingCustomFormat>(_formatDefinition);
                    return Newtonsoft.Json.JsonConvert.SerializeObject(deserializedFormat, Newtonsoft.Json.Formatting.Indented);
                }
                catch
                {
                    // On any exception, such as malformed JSON, this returns the stored text
                    // unchanged.
                    return _formatDefinition;
                }
            }
        }

        public static LabelPropertyOverride EmptyLabelPropertyOverride()
        {
            // Seeds the JSON from TemplateFormat with Json.NET defaults, which keep nulls, giving
            // {"FormatString":null,"FormatValues":[{"Selector":null,"ConversionString":null}]}.
            return new LabelPropertyOverride
            {
                FormatDefinition = Newtonsoft.Json.JsonConvert.SerializeObject(
                    LabelTemplatePropertyMappingCustomFormat.TemplateFormat()
                )
            };
        }
    }
}
