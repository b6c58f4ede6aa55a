/*
 * Backs an editor for the property overrides of one custom label inside a label replication
 * config. SetConfig must be called first, because it supplies the template and label: it copies
 * the label's overrides into an observable list and hooks change tracking. Activation then loads
 * the property names the view offers, using the template that SetConfig stored. Adding, removing
 * or editing an override sets the save flag, and SaveOrUpdate validates the overrides and writes
 * the whole config back through the state machine. UI-bound collections and flags are changed only
 * through RunOnDispatcher.
 */
namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using Melvetor.Squid.Contract.Enums;
    using Melvetor.Squid.Logging.Contract;
    using Torrimex.Printer.State.Contract;
    using Torrimex.Print.PrinterApi.Contract;
    using Torrimex.Print.PrinterApi.Model;
    using Caliburn.Micro;
    using Torrimex.Print.Wpf.Model;

    public class LabelReplicationLabelsViewModel : TorrimexViewModelBase
    {
        #region Fields

        /// <summary>
        /// Store that holds the replication configs; SaveOrUpdate reads from it and writes back to
        /// it.
        /// </summary>
        private readonly IStateMachine<LabelReplicationConfig> _labelReplicationConfigState;
        private readonly ISubstringSourceProvider _substringSourceProvider;
        private LabelReplicationConfig _labelReplicationConfig;
        /// <summary>
        /// Starts empty and is replaced by SetConfig; edits made in the view land here until
        /// SaveOrUpdate copies them into the label.
        /// </summary>
        private ObservableCollection<LabelPropertyOverride> _propertyOverrides = new ObservableCollection<LabelPropertyOverride>();
        private ObservableCollection<string> _templatePropertyList = new ObservableCollection<string>();
        /// <summary>
        /// Raw save flag; the public CanSave also requires a label to be loaded.
        /// </summary>
        private bool _canSave;
        /// <summary>
        /// Set by SetConfig; its path picks the config in SaveOrUpdate, and its type and path drive
        /// LoadTemplateProperties.
        /// </summary>
        private TemplateWithImage _currentTemplate;
        private CustomLabelDefinition _currentLabel;
        private ITemplateServiceFactory _templateServiceFactory;

        #endregion

        #region Properties

        public LabelReplicationConfig LabelReplicationConfig
        {
            get => _labelReplicationConfig;
            set
            {
                _labelReplicationConfig = value;
                NotifyOfPropertyChange(nameof(LabelReplicationConfig));
            }
        }

        public ObservableCollection<LabelPropertyOverride> PropertyOverrides
        {
            get => _propertyOverrides;
            set
            {
                _propertyOverrides = value;
                NotifyOfPropertyChange(nameof(PropertyOverrides));
            }
        }

        public ObservableCollection<string> TemplatePropertyList
        {
            get => _templatePropertyList;
            set
            {
                _templatePropertyList = value;
                NotifyOfPropertyChange(nameof(TemplatePropertyList));
            }
        }

        /// <summary>
        /// True only after SetConfig has supplied a label; before that, saving is never offered
        /// even if the raw flag is set.
        /// </summary>
        public bool IsEditable => _currentLabel != null;

        public bool CanSave
        {
            get => IsEditable && _canSave;
            set
            {
                _canSave = value;
                NotifyOfPropertyChange(nameof(CanSave));
            }
        }

        #endregion

        #region Constructor

        public LabelReplicationLabelsViewModel(
            ILogService logger,
            IWindowManager windowManager,
            IStateMachine<LabelReplicationConfig> labelReplicationConfigState,
            ISubstringSourceProvider substringSourceProvider,
            ITemplateServiceFactory templateServiceFactory)
            : base(windowManager, logger)
        {
            _labelReplicationConfigState = labelReplicationConfigState;
            _substringSourceProvider = substringSourceProvider;
            _templateServiceFactory = templateServiceFactory;
            // Hooks the initial empty collection so that items added before SetConfig still flip
            // CanSave.
            TrackPropertyOverrideEdits();
        }

        #endregion

        /// <summary>
        /// Unsubscribing before subscribing means repeated calls, from the constructor and again
        /// from SetConfig, never attach a handler twice to the collection or to any item.
        /// </summary>
        private void TrackPropertyOverrideEdits()
        {
            _propertyOverrides.CollectionChanged -= PropertyOverrides_CollectionChanged;
            _propertyOverrides.CollectionChanged += PropertyOverrides_CollectionChanged;
            foreach (var propertyOverride in _propertyOverrides)
            {
                // Every override must derive from TorrimexBindableModelBase, otherwise this cast
                // throws.
                var bindableModel = (TorrimexBindableModelBase)propertyOverride;
                bindableModel.PropertyChanged -= PropertyMappings_PropertyChanged;
                bindableModel.PropertyChanged += PropertyMappings_PropertyChanged;
            }
        }

        /// <summary>
        /// Keeps item subscriptions in step with the collection, so edits to added rows mark the
        /// view dirty and removed rows stop doing so. Add and Remove both go through here; for a
        /// Replace action both branches run.
        /// </summary>
        private void PropertyOverrides_CollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {

                    var bindableModel = (TorrimexBindableModelBase)(LabelPropertyOverride)newItem;
                    bindableModel.PropertyChanged -= PropertyMappings_PropertyChanged;
                    bindableModel.PropertyChanged += PropertyMappings_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    var bindableModel = (TorrimexBindableModelBase)(LabelPropertyOverride)oldItem;
                    bindableModel.PropertyChanged -= PropertyMappings_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change on any override enables saving; the handler does not inspect which
        /// property changed.
        /// </summary>
        private void PropertyMappings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunOnDispatcher(() =>
            {
                CanSave = true;
            });
        }

        /// <summary>
        /// async void, so exceptions outside LoadTemplateProperties' own try/catch are not observed
        /// by the caller.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();

            await LoadTemplateProperties();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous and blocks the caller until the action has run on the
        /// UI thread. Being virtual, a derived class can run the action another way.
        /// </summary>
        protected virtual void RunOnDispatcher(Action action) => Application.Current.Dispatcher.Invoke(action);

        #region Public Functions

        /// <summary>
        /// Removal raises CollectionChanged, which detaches the item's PropertyChanged handler
        /// before the save flag is set.
        /// </summary>
        public void DeletePropertyOverride(LabelPropertyOverride prop)
        {
            try
            {
                RunOnDispatcher(() =>
                {
                    PropertyOverrides.Remove(prop);
                    CanSave = true;
                });
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error removing custom label", ErrorLevel.Critical, e);
            }
        }

        /// <summary>
        /// The new empty override is hooked by the CollectionChanged handler, so later edits to it
        /// also set CanSave.
        /// </summary>
        public void NewPropertyOverride()
        {
            try
            {
                RunOnDispatcher(() =>
                {
                    PropertyOverrides.Add(LabelPropertyOverride.EmptyLabelPropertyOverride());
                    CanSave = true;
                });
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error adding new custom label", ErrorLevel.Critical, e);
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure with an error toast: config found by
        /// template path, label found by Id, no empty property name, no empty format. Only after
        /// all pass is the label's override list replaced and the config persisted. A failure
        /// leaves CanSave unchanged.
        /// </summary>
        public async void SaveOrUpdate()
        {
            try
            {
                var listExist = await _labelReplicationConfigState.GetStateCollectionAsync();
                // Template paths are compared after lower-casing both sides, so "C:\T.lbl" and
                // "c:\t.lbl" match. A null collection from the store yields a null config and the
                // not-found toast.
                LabelReplicationConfig config = listExist?.FirstOrDefault(x => x.TemplateFilePath.ToLower() == _currentTemplate.TemplatePath.ToLower());

                if (config == null)
                {
                    CreateToastNotification(ToastType.Error, "Validation Error", "Cannot save,settings for template not found");
                    return;
                }
                var labelObj = config.CustomLabels.FirstOrDefault(x => x.Id == _currentLabel.Id);
                if (labelObj == null)
                {
                    CreateToastNotification(ToastType.Error, "Validation Error", "Cannot save, settings for label not found");
                    return;
                }

                if (_propertyOverrides.Any(x => string.IsNullOrEmpty(x.PropertyName)))
                {
                    CreateToastNotification(ToastType.Error, "Validation Error", "Empty 'Label Property' is not allowed.");
                    return;
                }

                if (_propertyOverrides.Any(x => string.IsNullOrEmpty(x.FormatDefinition)))
                {
                    CreateToastNotification(ToastType.Error, "Validation Error", "Empty 'Format' is not allowed.");
                    return;
                }

                var label = labelObj;
                // A fresh list is copied from the observable collection, so later UI edits do not
                // reach the saved label until the next save.
                label.PropertyOverrides = _propertyOverrides?.ToList() ?? new System.Collections.Generic.List<LabelPropertyOverride>();

                // The label was changed in place inside config, so writing the whole config back
                // under its Id persists the new overrides.
                await _labelReplicationConfigState.AddOrUpdateStateEntryAsync(
                     x => x.Id == config.Id, config);

                // Clearing the flag after a successful write disables Save until the next edit.
                CanSave = false;
                CreateToastNotification(ToastType.Success, "Saved", "");
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error saving label replication config", ErrorLevel.Critical, e);
            }
        }

        public void Cancel()
        {
            // Closes the screen with a false result; nothing is written back.
            TryClose(false);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Must run before activation: it stores the template and label that LoadTemplateProperties
        /// and SaveOrUpdate read. A null label makes the dispatcher action throw here.
        /// </summary>
        public void SetConfig(TemplateWithImage template, CustomLabelDefinition currentLabel)
        {
            _currentTemplate = template;
            _currentLabel = currentLabel;
            RunOnDispatcher(() =>
            {
                PropertyOverrides = _currentLabel.PropertyOverrides.ToObservableCollection();
                // The collection was just replaced, so the new instance and its items must be
                // subscribed again.
                TrackPropertyOverrideEdits();
                // Save is enabled right away, even though nothing has been edited yet.
                CanSave = true;
            });
        }

        /// <summary>
        /// Combines constant substring names, the template's own substrings and any extended item
        /// property names. For example, constants [B, A], template substrings [B, C] and no
        /// extended properties give A, B, C. If _currentTemplate is null, the exception is caught
        /// and logged and the list keeps its previous contents.
        /// </summary>
        private async Task LoadTemplateProperties()
        {
            Logger.LogMessage("Loading print templates properties", ErrorLevel.Debug);
            try
            {
                var constantProps = _substringSourceProvider.GetConstantSubstringNames();
                var templateProps = _templateServiceFactory.Resolve(_currentTemplate.TemplateType).GetTemplateSubstrings(_currentTemplate.TemplatePath);
                var extendedProperties = await _substringSourceProvider.GetItemExtendedPropertiesAsync();
                var propsToBeShown = new System.Collections.Generic.List<string>();

                if (extendedProperties.Any())
                {
                    propsToBeShown = extendedProperties.Select(x => x.Name).ToList();
                }

                // Concat is lazy, so the three sources are only enumerated inside the dispatcher
                // call below.
                var allProps = constantProps.Concat(templateProps.Select(x => x.SubStringName));
                if (propsToBeShown.Any())
                {
                    allProps = allProps.Concat(propsToBeShown);
                }
                RunOnDispatcher(() =>
                {
                    // Distinct removes names that appear in more than one source, and OrderBy
                    // sorts the result with the default string comparer.
                    TemplatePropertyList = allProps.Distinct().OrderBy(x => x).ToObservableCollection();
                });
            }
            catch (Exception ex)
            {
                Logger.LogMessage("Error loading print template properties", ErrorLevel.Critical, ex);
            }
        }

        #endregion
    }
}
