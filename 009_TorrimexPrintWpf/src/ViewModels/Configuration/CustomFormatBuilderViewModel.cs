/*
 * Lets the user build a custom format out of ordered parts, per-part transforms and a literal
 * pattern, while keeping an editable JSON form of the same definition in step. Edits made in the
 * builder are serialized into Json. Text typed into Json is parsed back into a fresh definition.
 * Every level of the definition tree (definition, parts, transforms, arguments) is subscribed so
 * that any edit marks the view model dirty, reruns the preview and revalidates, and validation
 * decides CanSave. SetConfig loads the input first, then OnActivate loads the selectable label
 * fields and runs the first preview; ResultJson is the output after closing.
 */
using Caliburn.Micro;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Melvetor.Squid.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    public class CustomFormatBuilderViewModel : TorrimexViewModelBase
    {

        /// <summary>
        /// Seeded once from CustomFormatTransformKind.All; nothing in this view model adds to or
        /// removes from it.
        /// </summary>
        public ObservableCollection<CustomFormatTransformKind> AvailableTransformKinds { get; } = new ObservableCollection<CustomFormatTransformKind>(CustomFormatTransformKind.All);
        /// <summary>
        /// The two sources offered for a part; Display is what the dropdown shows, through
        /// CustomFormatPartSourceOption.ToString.
        /// </summary>
        public ObservableCollection<CustomFormatPartSourceOption> PartSources { get; } = new ObservableCollection<CustomFormatPartSourceOption>
        {
            new CustomFormatPartSourceOption { Display = "Label field", Value = CustomFormatPartSource.Field },
            new CustomFormatPartSourceOption { Display = "Fixed text", Value = CustomFormatPartSource.Literal }
        };

        private readonly ISubstringSourceProvider _substringSourceProvider;
        private readonly ICustomFormatPreviewService _previewService;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private TemplateWithImage _template;
        /// <summary>
        /// Starts from an empty definition rather than null, so Definition.Parts can be read before
        /// SetConfig runs. It is never hooked, and unhooking it in ReplaceDefinition only removes
        /// handlers that were never added, which does nothing.
        /// </summary>
        private CustomFormatDefinition _definition = CustomFormatDefinition.Empty();
        /// <summary>
        /// Decides what ResultJson returns: while false, the loaded definition's original JSON is
        /// handed back unchanged.
        /// </summary>
        private bool _isDirty;
        private CustomFormatPart _selectedPart;
        private ObservableCollection<string> _availableSelectors = new ObservableCollection<string>();
        private ObservableCollection<CustomFormatSampleValue> _sampleValues = new ObservableCollection<CustomFormatSampleValue>();
        private CustomFormatPreviewResult _previewTypical;
        private CustomFormatPreviewResult _previewShort;
        private string _json;
        /// <summary>
        /// True only while the builder writes Json, so the setter does not parse its own output
        /// back into a new definition.
        /// </summary>
        private bool _suppressJsonSync;
        /// <summary>
        /// Set during ReplaceDefinition so change events raised while the tree is swapped do not
        /// mark the view model dirty.
        /// </summary>
        private bool _loadingDefinition;
        private bool _canSave;
        private ObservableCollection<CustomFormatValidationMessage> _validationMessages = new ObservableCollection<CustomFormatValidationMessage>();

        public CustomFormatBuilderViewModel(IWindowManager windowManager, ILogService logger,
            ISubstringSourceProvider substringSourceProvider, ICustomFormatPreviewService previewService, ITemplateServiceFactory templateServiceFactory)
            : base(windowManager, logger)
        {
            _substringSourceProvider = substringSourceProvider;
            _previewService = previewService;
            _templateServiceFactory = templateServiceFactory;
            PageName = "Custom Format";
        }

        public CustomFormatDefinition Definition
        {
            get { return _definition; }
            set { _definition = value; NotifyOfPropertyChange(nameof(Definition)); }
        }

        public CustomFormatPart SelectedPart
        {
            get { return _selectedPart; }
            set { _selectedPart = value; NotifyOfPropertyChange(nameof(SelectedPart)); NotifyOfPropertyChange(nameof(SelectedPartLabel)); NotifyOfPropertyChange(nameof(HasSelectedPart)); }
        }
        /// <summary>
        /// False in advanced mode even when a part is selected, so the transform editor stays
        /// hidden for definitions the builder cannot represent.
        /// </summary>
        public bool HasSelectedPart => SelectedPart != null && !IsAdvanced;
        public string SelectedPartLabel
        {
            get
            {
                // For example, a selected part at index 2 gives "Transforms for part 3"; a part
                // that is not in Parts gives -1 and the plain "Transforms".
                int index = SelectedPart == null ? -1 : Definition.Parts.IndexOf(SelectedPart);
                return index >= 0 ? "Transforms for part " + (index + 1) : "Transforms";
            }
        }

        public ObservableCollection<string> AvailableSelectors
        {
            get { return _availableSelectors; }
            set { _availableSelectors = value; NotifyOfPropertyChange(nameof(AvailableSelectors)); }
        }
        public ObservableCollection<CustomFormatSampleValue> SampleValues
        {
            get { return _sampleValues; }
            set { _sampleValues = value; NotifyOfPropertyChange(nameof(SampleValues)); }
        }
        public CustomFormatPreviewResult PreviewTypical
        {
            get { return _previewTypical; }
            set { _previewTypical = value; NotifyOfPropertyChange(nameof(PreviewTypical)); }
        }
        public CustomFormatPreviewResult PreviewShort
        {
            get { return _previewShort; }
            set { _previewShort = value; NotifyOfPropertyChange(nameof(PreviewShort)); }
        }
        public ObservableCollection<CustomFormatValidationMessage> ValidationMessages
        {
            get { return _validationMessages; }
            set { _validationMessages = value; NotifyOfPropertyChange(nameof(ValidationMessages)); }
        }
        public string Json
        {
            get { return _json; }
            set
            {
                // Stops identical text from being parsed again and ends the loop when the builder
                // writes back the same JSON.
                if (_json == value)
                {
                    return;
                }
                _json = value; NotifyOfPropertyChange(nameof(Json));
                // Only text that does not come from the builder reaches ApplyEditedJson; builder
                // output goes through SetJsonFromBuilder with the flag raised.
                if (!_suppressJsonSync)
                {
                    ApplyEditedJson();
                }
            }
        }
        /// <summary>
        /// The finally block lowers the flag even if a change handler throws, so later user edits
        /// are still parsed.
        /// </summary>
        private void SetJsonFromBuilder(string json)
        {
            _suppressJsonSync = true;
            try { Json = json; }
            finally { _suppressJsonSync = false; }
        }
        /// <summary>
        /// Replaces the whole definition with one parsed from the text, then previews with
        /// regenerateJson false so the user's text is not overwritten by reserialized output while
        /// they type.
        /// </summary>
        private void ApplyEditedJson()
        {
            _isDirty = true;
            ReplaceDefinition(_json.ToCustomFormatDefinition());
            RefreshPreview(false);
        }

        /// <summary>
        /// The old tree is unhooked before the swap so its events stop marking this view model
        /// dirty. Afterwards the first part is selected, or null when there are no parts, and the
        /// properties derived from IsAdvanced are re-announced.
        /// </summary>
        private void ReplaceDefinition(CustomFormatDefinition definition)
        {
            _loadingDefinition = true;
            try
            {
                UnhookDefinition(Definition);
                Definition = definition;
                HookDefinition(Definition);
                SelectedPart = Definition.Parts.FirstOrDefault();
                NotifyAdvancedState();
            }
            finally { _loadingDefinition = false; }
        }
        /// <summary>
        /// Subscribes down the whole tree, definition to parts to transforms to arguments;
        /// UnhookDefinition mirrors it level by level so a replaced tree keeps no handlers.
        /// </summary>
        private void HookDefinition(CustomFormatDefinition definition)
        {
            if (definition == null)
                return;
            definition.PropertyChanged += OnModelChanged;
            definition.Parts.CollectionChanged += OnPartsChanged;
            foreach (var part in definition.Parts)
                HookPart(part);
        }
        private void UnhookDefinition(CustomFormatDefinition definition)
        {
            if (definition == null)
                return;
            definition.PropertyChanged -= OnModelChanged;
            definition.Parts.CollectionChanged -= OnPartsChanged;
            foreach (var part in definition.Parts)
                UnhookPart(part);
        }
        private void HookPart(CustomFormatPart part)
        {
            if (part == null)
                return;
            part.PropertyChanged += OnModelChanged;
            part.Transforms.CollectionChanged += OnTransformsChanged;
            foreach (var transform in part.Transforms)
                HookTransform(transform);
        }
        private void UnhookPart(CustomFormatPart part)
        {
            if (part == null)
                return;
            part.PropertyChanged -= OnModelChanged;
            part.Transforms.CollectionChanged -= OnTransformsChanged;
            foreach (var transform in part.Transforms)
                UnhookTransform(transform);
        }
        private void HookTransform(CustomFormatTransform transform)
        {
            if (transform == null)
                return;
            // Transforms get OnTransformChanged instead of OnModelChanged so a change of Kind can
            // re-subscribe the arguments before the change is recorded.
            transform.PropertyChanged += OnTransformChanged;
            foreach (var argument in transform.Arguments)
                argument.PropertyChanged += OnModelChanged;
        }
        private void UnhookTransform(CustomFormatTransform transform)
        {
            if (transform == null)
                return;
            transform.PropertyChanged -= OnTransformChanged;
            foreach (var argument in transform.Arguments)
                argument.PropertyChanged -= OnModelChanged;
        }

        /// <summary>A transform's kind drives which arguments apply, so when it changes re-subscribe
        /// to its current argument set.</summary>
        private void OnTransformChanged(object sender, PropertyChangedEventArgs e)
        {
            // Removing the handler before adding it leaves each current argument subscribed
            // exactly once: for arguments not yet subscribed the removal does nothing, and for
            // those already subscribed it prevents a second subscription.
            if (sender is CustomFormatTransform transform && e.PropertyName == nameof(CustomFormatTransform.Kind))
            {
                foreach (var argument in transform.Arguments)
                {
                    argument.PropertyChanged -= OnModelChanged;
                    argument.PropertyChanged += OnModelChanged;
                }
            }
            // Every transform property change, not only Kind, still marks the model dirty.
            OnModelChanged(sender, e);
        }

        private void OnPartsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // OldItems and NewItems can be null depending on the collection action, hence the
            // empty fallback. For a Move, both lists hold the same part, so it is unhooked and
            // then hooked again, still once.
            foreach (var part in (e.OldItems?.OfType<CustomFormatPart>() ?? Enumerable.Empty<CustomFormatPart>()))
                UnhookPart(part);
            foreach (var part in (e.NewItems?.OfType<CustomFormatPart>() ?? Enumerable.Empty<CustomFormatPart>()))
                HookPart(part);
            // The args are null here; OnModelChanged reads neither sender nor args.
            OnModelChanged(sender, null);
        }
        private void OnTransformsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var transform in (e.OldItems?.OfType<CustomFormatTransform>() ?? Enumerable.Empty<CustomFormatTransform>()))
                UnhookTransform(transform);
            foreach (var transform in (e.NewItems?.OfType<CustomFormatTransform>() ?? Enumerable.Empty<CustomFormatTransform>()))
                HookTransform(transform);
            OnModelChanged(sender, null);
        }
        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_loadingDefinition)
                return;
            MarkDirty();
        }

        private void NotifyAdvancedState()
        {
            NotifyOfPropertyChange(nameof(IsAdvanced)); NotifyOfPropertyChange(nameof(AdvancedReason)); NotifyOfPropertyChange(nameof(IsBuilderEnabled)); NotifyOfPropertyChange(nameof(HasSelectedPart));
        }
        public bool IsAdvanced => Definition != null && Definition.IsAdvanced;
        public string AdvancedReason => Definition?.AdvancedReason;
        /// <summary>
        /// Always true; SetConfig only re-announces it.
        /// </summary>
        public bool IsJsonEditable => true;
        public bool IsBuilderEnabled => !IsAdvanced;
        public bool CanSave
        {
            get { return _canSave; }
            set { _canSave = value; NotifyOfPropertyChange(nameof(CanSave)); }
        }
        /// <summary>
        /// An untouched configuration is returned exactly as loaded, in its original JSON, rather
        /// than reserialized; after any edit the current Json text is returned.
        /// </summary>
        public string ResultJson => _isDirty ? Json : Definition?.OriginalJson;

        /// <summary>
        /// The definition is replaced before Json is set, and Json is set without parsing. Advanced
        /// definitions show their original JSON, and all others show the builder's serialization.
        /// Dirtiness is cleared last, so loading alone never counts as an edit. No preview runs
        /// here; the first preview runs in OnActivate.
        /// </summary>
        public void SetConfig(string customFormatJson, TemplateWithImage template)
        {
            _template = template;
            ReplaceDefinition(customFormatJson.ToCustomFormatDefinition());
            SetJsonFromBuilder(Definition.IsAdvanced ? Definition.OriginalJson : Definition.ToCustomFormatJson());
            _isDirty = false;
            NotifyOfPropertyChange(nameof(IsJsonEditable));
        }

        /// <summary>
        /// Selectors are awaited first because the preview and the validation both take
        /// AvailableSelectors. ConfigureAwait(true) resumes on the captured context before
        /// RefreshPreview. Both calls catch and log their own exceptions.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();
            await LoadAvailableSelectors().ConfigureAwait(true);
            RefreshPreview();
        }

        /// <summary>
        /// Collects names from three places: constant substring names, item extended properties,
        /// and, when a template path is set, the template's substrings other than those of the
        /// ExtendedProperty type. Empty names are dropped. Distinct runs after AsSubstringName, so
        /// names that map to the same result appear once, and the list is sorted. On failure the
        /// error is logged and the previous selectors stay.
        /// </summary>
        private async Task LoadAvailableSelectors()
        {
            try
            {
                var names = _substringSourceProvider.GetConstantSubstringNames().ToList();
                var itemProperties = await _substringSourceProvider.GetItemExtendedPropertiesAsync().ConfigureAwait(true);
                names.AddRange(itemProperties.Select(x => x.Name));
                if (_template != null && !string.IsNullOrEmpty(_template.TemplatePath))
                {
                    var templateSubstrings = _templateServiceFactory.Resolve(_template.TemplateType).GetTemplateSubstrings(_template.TemplatePath);
                    names.AddRange(templateSubstrings.Where(x => x.SubstringPropertyType != SubstringPropertyTypeOptions.ExtendedProperty).Select(x => x.SubStringName));
                }
                var ordered = names.Where(n => !string.IsNullOrEmpty(n)).Select(n => n.AsSubstringName()).Distinct().OrderBy(n => n).ToList();
                // A new collection is assigned on the dispatcher rather than filling the existing
                // one.
                RunOnDispatcher(() => { AvailableSelectors = ordered.ToObservableCollection(); });
            }
            catch (Exception ex) { Logger.LogMessage("Error loading available label fields", ErrorLevel.Error, ex); }
        }

        public void AddPart()
        {
            RunOnDispatcher(() =>
            {
                // The new part starts with no field, and a "{n}" placeholder for its index is
                // appended to the pattern. For example, with two parts and pattern "{0}-{1}", the
                // new part sits at index 2 and the pattern becomes "{0}-{1}{2}".
                var part = CustomFormatPart.ForField(null);
                Definition.Parts.Add(part);
                AppendPlaceholder(Definition.Parts.Count - 1);
                SelectedPart = part;
                MarkDirty();
            });
        }
        public void DeletePart(CustomFormatPart part)
        {
            if (part == null)
            {
                return;
            }
            RunOnDispatcher(() =>
            {
                // Built before the removal: the old indices that survive, in their new order. For
                // example, deleting index 1 of three parts gives [0, 2], which
                // RenumberPlaceholders receives. A part that is not in Parts gives IndexOf -1, so
                // every index is kept.
                var indices = Enumerable.Range(0, Definition.Parts.Count).Where(i => i != Definition.Parts.IndexOf(part)).ToList();
                Definition.Parts.Remove(part);
                Definition.RenumberPlaceholders(indices);
                SelectedPart = Definition.Parts.FirstOrDefault();
                MarkDirty();
            });
        }
        public void MovePartUp(CustomFormatPart part) => Move(part, -1);
        public void MovePartDown(CustomFormatPart part) => Move(part, +1);
        /// <summary>
        /// Does nothing for a part that is absent or would move past either end.
        /// </summary>
        private void Move(CustomFormatPart part, int offset)
        {
            if (part == null)
            {
                return;
            }
            int from = Definition.Parts.IndexOf(part), to = from + offset;
            if (from < 0 || to < 0 || to >= Definition.Parts.Count)
            {
                return;
            }
            RunOnDispatcher(() =>
            {
                // order maps each new position to the old index that now sits there. For example,
                // moving index 0 down among three parts: [0,1,2], RemoveAt(0) gives [1,2],
                // Insert(1,0) gives [1,0,2].
                var order = Enumerable.Range(0, Definition.Parts.Count).ToList();
                order.RemoveAt(from);
                order.Insert(to, from);
                Definition.Parts.Move(from, to);
                Definition.RenumberPlaceholders(order);
                SelectedPart = part;
                MarkDirty();
            });
        }

        public void AddTransform()
        {
            if (SelectedPart == null)
            {
                return;
            }
            RunOnDispatcher(() =>
            {
                // New transforms default to a Substring with the argument "0".
                SelectedPart.Transforms.Add(CustomFormatTransform.Create(CustomFormatTransformKind.Substring, "0"));
                MarkDirty();
            });
        }
        public void DeleteTransform(CustomFormatTransform transform)
        {
            if (transform == null || SelectedPart == null)
            {
                return;
            }
            RunOnDispatcher(() => { SelectedPart.Transforms.Remove(transform); MarkDirty(); });
        }

        /// <summary>
        /// The position arrives as an object from the view and is read through its string form;
        /// anything that does not parse as an int is ignored.
        /// </summary>
        public void InsertPlaceholder(object index)
        {
            if (!int.TryParse(index?.ToString(), out int position))
            {
                return;
            }
            RunOnDispatcher(() => { AppendPlaceholder(position); MarkDirty(); });
        }
        private void AppendPlaceholder(int position)
        {
            // Negative positions are ignored; there is no upper bound, so a placeholder can name a
            // part that does not exist and is left for validation to report.
            if (position < 0)
            {
                return;
            }
            // For example, a null pattern and position 0 give "{0}"; otherwise the placeholder is
            // always appended at the end.
            Definition.LiteralPattern = (Definition.LiteralPattern ?? string.Empty) + "{" + position + "}";
        }

        /// <summary>
        /// Public so the view can force a refresh; this path also regenerates Json from the
        /// builder.
        /// </summary>
        public void MarkDirty() { _isDirty = true; RefreshPreview(); }
        public bool IsDirty => _isDirty;

        public void RefreshPreview() => RefreshPreview(true);
        public void RefreshPreview(bool regenerateJson)
        {
            try
            {
                // Advanced definitions are never reserialized, so their original text stays in
                // Json.
                if (regenerateJson && !IsAdvanced)
                {
                    SetJsonFromBuilder(Definition.ToCustomFormatJson());
                }
                // Preview uses the user's current sample values by name; duplicate names would
                // throw here and be logged by the catch below.
                var sampleValues = SampleValues.ToDictionary(s => s.Name, s => s.Value);
                var pair = _previewService.Preview(Definition, AvailableSelectors, sampleValues);
                PreviewTypical = pair.Typical;
                PreviewShort = pair.Short;
                // Samples the preview reports are merged only after the preview, so newly seen
                // fields take part from the next refresh on.
                MergeSampleValues(pair.Typical);

                // The save button is gated on a definition that validates cleanly.
                var validation = Definition.Validate(AvailableSelectors);
                // The validation messages and CanSave both come from the same Validate call
                // against the current selectors.
                ValidationMessages = validation.Messages.ToObservableCollection();
                CanSave = validation.CanSave;
            }
            catch (Exception ex) { Logger.LogMessage("Error refreshing custom format preview", ErrorLevel.Error, ex); }
        }

        /// <summary>
        /// Adds a row only for names not already present, so values the user has edited are kept
        /// and rows are never removed. Each new row reruns the preview whenever one of its
        /// properties changes.
        /// </summary>
        private void MergeSampleValues(CustomFormatPreviewResult typical)
        {
            if (typical?.SampleValues == null)
            {
                return;
            }
            foreach (var sample in typical.SampleValues)
            {
                if (!SampleValues.Any(s => s.Name == sample.Key))
                {
                    var row = new CustomFormatSampleValue { Name = sample.Key, Value = sample.Value };
                    row.PropertyChanged += (s, e) => RefreshPreview();
                    SampleValues.Add(row);
                }
            }
        }

        public void SaveOrUpdate()
        {
            // Instead of closing, this shows the first error message, or a generic text when there
            // is no error-severity message.
            if (!CanSave)
            {
                var error = ValidationMessages.FirstOrDefault(m => m.Severity == CustomFormatValidationSeverity.Error);
                SetValidationFailedState(error?.Message ?? "This format is not valid.");
                return;
            }
            // Closes with true; the result is then read from ResultJson.
            TryClose(true);
        }
        public void Cancel() => TryClose(false);

        /// <summary>Marshals the mutation to the UI thread so the collection operation is always synchronous.</summary>
        protected virtual void RunOnDispatcher(Action action)
        {
            // Invoke blocks until the action has run on the UI thread and runs it inline when
            // already on that thread. Being virtual, it can be replaced in a subclass.
            Application.Current.Dispatcher.Invoke(action);
        }
    }

    /// <summary>A pickable part source pairing the enum with the label shown in the dropdown.</summary>
    public class CustomFormatPartSourceOption
    {
        public string Display { get; set; }
        public CustomFormatPartSource Value { get; set; }
        /// <summary>
        /// Lets any place that renders the option as text show the label and not the enum.
        /// </summary>
        public override string ToString() => Display;
    }

    /// <summary>
    /// Name is fixed once the row is created; only Value raises change notification, and that is
    /// what the handler added in MergeSampleValues reacts to.
    /// </summary>
    public class CustomFormatSampleValue : TorrimexBindableModelBase
    {
        private string _value;

        public string Name { get; set; }
        public string Value
        {
            get { return _value; }
            set { _value = value; NotifyPropertyChanged(nameof(Value)); }
        }
    }
}
