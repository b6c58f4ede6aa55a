/*
 * Maps a data field to a label template property, or to a custom format stored as JSON. The JSON
 * has a format string plus a list of selector and conversion pairs. IsCustomFormat is derived from
 * the label property name, and an indented view is produced by round-tripping the JSON through the
 * typed classes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Torrimex.Print.PrinterApi.Model
{
    public class LabelTemplatePropertyMapping : TorrimexBindableModelBase
    {
        private string _mappedFieldName;
        private string _labelPropertyName;
        private string _customFormat;

        public string MappedFieldName
        {
            get => _mappedFieldName;
            set
            {
                if (_mappedFieldName != value)
                {
                    _mappedFieldName = value;
                    NotifyPropertyChanged(nameof(MappedFieldName));
                }
            }
        }
        
        public string LabelPropertyName
        {
            get => _labelPropertyName;
            set
            {
                if (_labelPropertyName != value)
                {
                    _labelPropertyName = value;
                    NotifyPropertyChanged(nameof(LabelPropertyName));
                    // IsCustomFormat depends on LabelPropertyName, so a change here also announces
                    // IsCustomFormat.
                    NotifyPropertyChanged(nameof(IsCustomFormat));
                }
            }
        }
        
        public string CustomFormat
        {
            get => _customFormat;
            set
            {
                if (_customFormat != value)
                {
                    _customFormat = value;
                    NotifyPropertyChanged(nameof(CustomFormat));
                    NotifyPropertyChanged(nameof(IsCustomFormat));
                }
                _customFormat = value;
            }
        }

        /// <summary>
        /// This is an exact, case-sensitive match with the sentinel "(CustomFormat)"; any other
        /// name, or null, gives false.
        /// </summary>
        public bool IsCustomFormat => LabelPropertyName == "(CustomFormat)";

        public string IndentedCustomFormat
        {
            get
            {
                try
                {
                    // Only members of LabelTemplatePropertyMappingCustomFormat survive the round
                    // trip into the indented text.
                    var desializedFormat = JsonConvert.DeserializeObject<LabelTemplatePropertyMappingCustomFormat>(_customFormat);
                    return JsonConvert.SerializeObject(desializedFormat, Formatting.Indented);
                }
                catch
                {
                    // If deserialization fails, the raw stored text is shown instead.
                    return _customFormat;
                }
            }
        }

        /// <summary>
        /// Goes through the CustomFormat setter, so the new mapping starts with the serialized
        /// skeleton, while both names stay null.
        /// </summary>
        public static LabelTemplatePropertyMapping EmptyPropertyMapping()
        {
            return new LabelTemplatePropertyMapping
            {
                CustomFormat = JsonConvert.SerializeObject(LabelTemplatePropertyMappingCustomFormat.TemplateFormat())
            };
        }
    }

    public class LabelTemplatePropertyMappingCustomFormat
    {
        public string FormatString { get; set; }
        /// <summary>
        /// Initialized to an empty list, so a format built without TemplateFormat still has a
        /// non-null FormatValues.
        /// </summary>
        public List<LabelTemplatePropertyMappingCustomFormatValue> FormatValues { get; set; } 
            = new List<LabelTemplatePropertyMappingCustomFormatValue>();

        /// <summary>
        /// Includes one empty value entry, so a new format has one row for a selector and
        /// conversion string.
        /// </summary>
        public static LabelTemplatePropertyMappingCustomFormat TemplateFormat()
        {
            return new LabelTemplatePropertyMappingCustomFormat
            {
                FormatValues = new List<LabelTemplatePropertyMappingCustomFormatValue>
                {
                    new LabelTemplatePropertyMappingCustomFormatValue()
                }
            };
        }
    }

    public class LabelTemplatePropertyMappingCustomFormatValue
    {
        public string Selector { get; set; }
        public string ConversionString { get; set; }
    }
}
