using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Constants;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// The label template property mapping: for a chosen template, which item field
    /// (MappedFieldName) each label property (LabelPropertyName) fills when items are created or
    /// looked up for a print. A "(CustomFormat)" row composes its value from a custom format,
    /// edited in CustomFormatBuilderViewModel. Save writes the template's config, matched by
    /// template path as ItemCreatorService and ItemQueryService read it.
    /// </summary>
    public class LabelTemplatePropertyMappingViewModel : TorrimexViewModelBase
    {
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly ISubstringSourceProvider _substringSourceProvider;
        private readonly IStateMachine<LabelTemplatePropertyMappingConfig> _propertyMappingState;
        private readonly Func<CustomFormatBuilderViewModel> _customFormatBuilderFactory;
        private ObservableCollection<TemplateWithImage> _templateList = new ObservableCollection<TemplateWithImage>();
        private TemplateWithImage _selectedTemplate;
        private ObservableCollection<LabelTemplatePropertyMapping> _propertyMappings = new ObservableCollection<LabelTemplatePropertyMapping>();
        private LabelTemplatePropertyMapping _selectedPropertyMapping;
        private ObservableCollection<string> _labelPropertyList = new ObservableCollection<string>();
        private ObservableCollection<string> _mappedFieldList = new ObservableCollection<string>();

        public LabelTemplatePropertyMappingViewModel(IWindowManager windowManager, ILogService logger,
            ITemplateServiceFactory templateServiceFactory,
            ISubstringSourceProvider substringSourceProvider,
            IStateMachine<LabelTemplatePropertyMappingConfig> propertyMappingState,
            Func<CustomFormatBuilderViewModel> customFormatBuilderFactory) : base(windowManager, logger)
        {
            _templateServiceFactory = templateServiceFactory;
            _substringSourceProvider = substringSourceProvider;
            _propertyMappingState = propertyMappingState;
            _customFormatBuilderFactory = customFormatBuilderFactory;
        }

        public override string PageName => "Label Template Property Mapping";

        public ObservableCollection<TemplateWithImage> TemplateList
        {
            get => _templateList;
            set
            {
                _templateList = value;
                NotifyOfPropertyChange(nameof(TemplateList));
            }
        }

        /// <summary>
        /// Choosing a template loads its saved mappings and the label properties it offers.
        /// </summary>
        public TemplateWithImage SelectedTemplate
        {
            get => _selectedTemplate;
            set
            {
                _selectedTemplate = value;
                NotifyOfPropertyChange(nameof(SelectedTemplate));
                NotifyOfPropertyChange(nameof(IsEditable));
                NotifyOfPropertyChange(nameof(CanNewPropertyMapping));
                NotifyOfPropertyChange(nameof(CanSaveOrUpdate));
                LoadTemplate(value);
            }
        }

        public bool IsEditable => SelectedTemplate != null;

        /// <summary>
        /// The selected template's mappings, a copy of the saved ones until Save.
        /// </summary>
        public ObservableCollection<LabelTemplatePropertyMapping> PropertyMappings
        {
            get => _propertyMappings;
            set
            {
                _propertyMappings = value;
                NotifyOfPropertyChange(nameof(PropertyMappings));
            }
        }

        public LabelTemplatePropertyMapping SelectedPropertyMapping
        {
            get => _selectedPropertyMapping;
            set
            {
                _selectedPropertyMapping = value;
                NotifyOfPropertyChange(nameof(SelectedPropertyMapping));
                NotifyOfPropertyChange(nameof(CanRemovePropertyMapping));
                NotifyOfPropertyChange(nameof(CanEditCustomFormat));
            }
        }

        /// <summary>
        /// The label properties a row can read: "(CustomFormat)", the constant substrings, the
        /// template's substrings and the item extended properties.
        /// </summary>
        public ObservableCollection<string> LabelPropertyList
        {
            get => _labelPropertyList;
            set
            {
                _labelPropertyList = value;
                NotifyOfPropertyChange(nameof(LabelPropertyList));
            }
        }

        /// <summary>
        /// The item fields a row can fill: the overridable fields of the item import mapping, the
        /// tag number and the item extended properties.
        /// </summary>
        public ObservableCollection<string> MappedFieldList
        {
            get => _mappedFieldList;
            set
            {
                _mappedFieldList = value;
                NotifyOfPropertyChange(nameof(MappedFieldList));
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            try
            {
                TemplateList = _templateServiceFactory.GetAvailableTemplates(Guid.Empty).ToObservableCollection();
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading print templates", ErrorLevel.Error, e);
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            SelectedTemplate = null;
        }

        public bool CanNewPropertyMapping => IsEditable;

        public void NewPropertyMapping()
        {
            var mapping = LabelTemplatePropertyMapping.EmptyPropertyMapping();
            PropertyMappings.Add(mapping);
            SelectedPropertyMapping = mapping;
        }

        public bool CanRemovePropertyMapping => SelectedPropertyMapping != null;

        public void RemovePropertyMapping()
        {
            PropertyMappings.Remove(SelectedPropertyMapping);
            SelectedPropertyMapping = null;
        }

        public bool CanEditCustomFormat => SelectedPropertyMapping != null;

        /// <summary>
        /// Opens the custom format builder on the selected "(CustomFormat)" row; its result
        /// replaces the row's format when the builder is saved.
        /// </summary>
        public void EditCustomFormat()
        {
            var mapping = SelectedPropertyMapping;
            if (!mapping.IsCustomFormat)
            {
                SetValidationFailedState($"Choose {FileImportPropertyMapping.CustomFormat} as the label property to build a custom format");
                return;
            }
            var builder = _customFormatBuilderFactory();
            builder.SetConfig(mapping.CustomFormat, SelectedTemplate);
            if (ShowDialog(builder, 700, 900))
            {
                mapping.CustomFormat = builder.ResultJson;
            }
        }

        public bool CanSaveOrUpdate => IsEditable;

        /// <summary>
        /// Writes the mappings into the selected template's config (a new one when it has none).
        /// Every row needs an item field and a label property.
        /// </summary>
        public async void SaveOrUpdate()
        {
            if (PropertyMappings.Any(m => string.IsNullOrWhiteSpace(m.MappedFieldName) || string.IsNullOrWhiteSpace(m.LabelPropertyName)))
            {
                SetValidationFailedState("Every mapping needs an item field and a label property");
                return;
            }
            try
            {
                var configs = await _propertyMappingState.GetStateCollectionAsync();
                var config = configs?.FirstOrDefault(x => string.Equals(x.TemplatePath, SelectedTemplate.TemplatePath, StringComparison.OrdinalIgnoreCase))
                    ?? new LabelTemplatePropertyMappingConfig { TemplatePath = SelectedTemplate.TemplatePath };
                // A copy is stored, so later edits on the screen stay out of the saved config
                // until the next save.
                config.PropertyMappings = PropertyMappings.DeepCopy();
                await _propertyMappingState.AddOrUpdateStateEntryAsync(x => x.Id == config.Id, config);
                CreateToastNotification(ToastType.Success, "Saved", "Label template property mapping saved");
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error saving label template property mapping", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to save the label template property mapping");
            }
        }

        /// <summary>
        /// Shows a copy of the template's saved mappings and lists the properties it offers; no
        /// template clears them.
        /// </summary>
        private async void LoadTemplate(TemplateWithImage template)
        {
            SelectedPropertyMapping = null;
            PropertyMappings = new ObservableCollection<LabelTemplatePropertyMapping>();
            if (template == null)
            {
                return;
            }
            try
            {
                var configs = await _propertyMappingState.GetStateCollectionAsync();
                var config = configs?.FirstOrDefault(x => string.Equals(x.TemplatePath, template.TemplatePath, StringComparison.OrdinalIgnoreCase));
                if (template == SelectedTemplate)
                {
                    PropertyMappings = config?.PropertyMappings.DeepCopy() ?? new ObservableCollection<LabelTemplatePropertyMapping>();
                }
                await LoadPropertyListsAsync(template);
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading label template property mapping", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to load the label template property mapping");
            }
        }

        private async Task LoadPropertyListsAsync(TemplateWithImage template)
        {
            var itemProperties = (await _substringSourceProvider.GetItemExtendedPropertiesAsync()).Select(x => x.Name).ToList();
            var templateProperties = _templateServiceFactory.Resolve(template.TemplateType).GetTemplateSubstrings(template.TemplatePath).Select(x => x.SubStringName);
            var labelProperties = new List<string> { FileImportPropertyMapping.CustomFormat };
            labelProperties.AddRange(_substringSourceProvider.GetConstantSubstringNames()
                .Concat(templateProperties)
                .Concat(itemProperties)
                .Where(x => !string.IsNullOrEmpty(x))
                .Distinct()
                .OrderBy(x => x));
            LabelPropertyList = labelProperties.ToObservableCollection();
            MappedFieldList = FileImportPropertyMapping.ItemFileImportMapping.Values
                .Where(x => x.Overridable)
                .Select(x => x.PropertyName)
                .Concat(new[] { "TagNumber" })
                .Concat(itemProperties)
                .Where(x => !string.IsNullOrEmpty(x))
                .Distinct()
                .OrderBy(x => x)
                .ToObservableCollection();
        }
    }
}
