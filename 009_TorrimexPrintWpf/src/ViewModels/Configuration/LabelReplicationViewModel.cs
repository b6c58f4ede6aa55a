/*
 * Lets the user pick a print template, edit the replication settings stored for it (whether the
 * original label is included, plus a list of custom label definitions) and save them to a state
 * store. Each stored config is looked up by its template path, compared case-insensitively.
 * Choosing a template starts an asynchronous load that fills the bound label list. Label edits,
 * additions and removals set a dirty flag, and CanSave needs that flag and a selected template.
 * Activation re-subscribes change tracking and reloads the templates; deactivation unsubscribes
 * and clears the selection. Opening a label's dialog first saves, then reloads the labels from the
 * store.
 */
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Lite.Threading;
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
    public class LabelReplicationViewModel : TorrimexViewModelBase
    {
        private readonly IWindowManager _windowManager;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly IStateMachine<LabelReplicationConfig> _labelReplicationConfigState;
        private readonly LabelReplicationLabelsViewModel _labelReplicationLabelsVm;

        private ObservableCollection<TemplateWithImage> _templateList = new ObservableCollection<TemplateWithImage>();
        public ObservableCollection<TemplateWithImage> TemplateList
        {
            get => _templateList;
            set
            {
                _templateList = value;
                NotifyOfPropertyChange();
            }
        }

        private TemplateWithImage _selectedTemplate;
        public TemplateWithImage SelectedTemplate
        {
            get => _selectedTemplate;
            set
            {
                // The view is told the new selection before LoadCustomLabels starts. That method
                // is async void, so this setter returns at its first await and the labels appear
                // later. A null selection loads nothing and leaves the shown labels as they are.
                _selectedTemplate = value;
                NotifyOfPropertyChange();
                LoadCustomLabels(_selectedTemplate?.TemplatePath);
                NotifyOfPropertyChange(nameof(IsEditable));
                NotifyOfPropertyChange(nameof(CanSave));
            }
        }

        private bool _includeOriginalLabel = true;
        public bool IncludeOriginalLabel
        {
            get => _includeOriginalLabel;
            set
            {
                _includeOriginalLabel = value;
                // Every assignment marks unsaved changes, including the one LoadCustomLabels makes
                // from a stored config.
                _canSave = true;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(CanSave));
            }
        }

        private ObservableCollection<CustomLabelDefinition> _customLabels = new ObservableCollection<CustomLabelDefinition>();
        public ObservableCollection<CustomLabelDefinition> CustomLabels
        {
            get => _customLabels;
            set
            {
                _customLabels = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsEditable => _selectedTemplate is not null;

        private bool _canSave;
        public bool CanSave
        {
            // The getter needs both a selected template and the dirty flag. The setter writes only
            // the flag, so setting true with no template still reads false.
            get => IsEditable && _canSave;
            set
            {
                _canSave = value;
                NotifyOfPropertyChange();
            }
        }

        private ObservableCollection<string> _templatePropertyList = new ObservableCollection<string>();
        public ObservableCollection<string> TemplatePropertyList
        {
            get => _templatePropertyList;
            set
            {
                _templatePropertyList = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Makes overlapping calls to LoadAllTemplates run one at a time.
        /// </summary>
        private readonly ThreadLocker _loadTemplatesLock = new ThreadLocker();

        public LabelReplicationViewModel(
            IWindowManager windowManager,
            ILogService logger,
            ITemplateServiceFactory templateServiceFactory,
            IStateMachine<LabelReplicationConfig> labelReplicationConfigState,
            LabelReplicationLabelsViewModel labelReplicationLabelsVm)
            : base(windowManager, logger)
        {
            _templateServiceFactory = templateServiceFactory;
            _labelReplicationConfigState = labelReplicationConfigState;
            _labelReplicationLabelsVm = labelReplicationLabelsVm;

            TrackLabelEdits();
        }
        /// <summary>
        /// Each handler is removed before it is added, so repeated calls (from the constructor and
        /// then on every activation) still leave one subscription per handler.
        /// </summary>
        private void TrackLabelEdits()
        {
            _customLabels.CollectionChanged -= CustomLabels_CollectionChanged;
            _customLabels.CollectionChanged += CustomLabels_CollectionChanged;

            foreach (var item in _customLabels)
            {
                item.PropertyChanged -= CustomLabels_PropertyChanged;
                item.PropertyChanged += CustomLabels_PropertyChanged;
            }
        }

        /// <summary>
        /// Removes only the per-item handlers; the collection handler stays until OnDeactivate
        /// removes it.
        /// </summary>
        private void UntrackLabelEdits()
        {
            foreach (var item in _customLabels)
            {
                item.PropertyChanged -= CustomLabels_PropertyChanged;
            }
        }
        /// <summary>
        /// Subscribes added labels and unsubscribes removed ones. Clear raises a Reset whose
        /// OldItems is null, so cleared labels are not unsubscribed here. That is why
        /// LoadCustomLabels calls UntrackLabelEdits before clearing.
        /// </summary>
        private void CustomLabels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((CustomLabelDefinition)item).PropertyChanged -= CustomLabels_PropertyChanged;
                    ((CustomLabelDefinition)item).PropertyChanged += CustomLabels_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((CustomLabelDefinition)item).PropertyChanged -= CustomLabels_PropertyChanged;
                }
            }
        }

        private void CustomLabels_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property edit on any tracked label marks the view model dirty, with the change
            // made on the UI thread.
            RunOnDispatcher(() =>
            {
                CanSave = true;
            });
        }

        protected async override void OnActivate()
        {
            base.OnActivate();

            // Deactivation removed the subscriptions, so they are restored before the templates
            // are reloaded.
            TrackLabelEdits();
            LoadAllTemplates();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            // Handlers are removed before the Clear below, so clearing neither tracks nor marks
            // anything.
            _customLabels.CollectionChanged -= CustomLabels_CollectionChanged;
            UntrackLabelEdits();

            RunOnDispatcher(() =>
            {
                // Setting the selection to null loads nothing, so the Clear is what empties the
                // list.
                SelectedTemplate = null;
                CustomLabels.Clear();
            });
        }

        protected virtual void RunOnDispatcher(Action action)
        {
            // Invoke runs the action on the UI thread and blocks the caller until it finishes.
            // Code that follows a call can therefore rely on its effects.
            Application.Current.Dispatcher.Invoke(action);
        }

        public void NewLabel()
        {
            try
            {
                RunOnDispatcher(() =>
                {
                    CustomLabels.Add(CustomLabelDefinition.EmptyCustomLabelDefinition());
                    CanSave = true;
                });
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error adding new custom label", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, e);
            }
        }
        public void DeleteCustomLabel(CustomLabelDefinition mapping)
        {
            try
            {
                RunOnDispatcher(() =>
                {
                    // Marks dirty even when the label was not in the list.
                    CustomLabels.Remove(mapping);
                    CanSave = true;
                });
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error removing custom label", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, e);
            }
        }
        /// <summary>
        /// Fire-and-forget entry point for the view. Failures are already logged and turned into
        /// false inside SaveOrUpdateConfig.
        /// </summary>
        public async void SaveOrUpdate()
        {
            await SaveOrUpdateConfig();
        }
        /// <summary>
        /// Returns true after a save or a skipped save, and false on a failed validation or an
        /// exception. A missing selected template throws here and ends as a logged false. Passing a
        /// label means the call is a pre-dialog save: the toast is suppressed, and a save may be
        /// skipped.
        /// </summary>
        public async Task<bool> SaveOrUpdateConfig(CustomLabelDefinition customLabel = null)
        {
            try
            {
                var existingConfigs = await _labelReplicationConfigState.GetStateCollectionAsync();

                // A stored path "C:\T\A.lbl" matches a selected "c:\t\a.lbl". With no match, a new
                // config for the selected path is built.
                var config = existingConfigs?.FirstOrDefault(x => x.TemplateFilePath.ToLower() == _selectedTemplate.TemplatePath.ToLower());
                if (config is null)
                {
                    config = new LabelReplicationConfig()
                    {
                        TemplateFilePath = _selectedTemplate.TemplatePath
                    };
                }

                if (_customLabels?.Any() == true)
                {
                    // One label with a null or empty name rejects the whole save. Nothing is
                    // stored, and the dirty flag keeps its value.
                    if (_customLabels.Any(x => string.IsNullOrEmpty(x.LabelName)))
                    {
                        SetValidationFailedState("Empty 'Label Name' is not allowed.");
                        return false;
                    }
                }

                // When called before opening a label's dialog with nothing unsaved, a label already
                // stored in the config needs no save, so the dialog opens without overwriting stored
                // state and without a toast.
                if (customLabel is not null && !_canSave && config.CustomLabels.Any(x => x.Id == customLabel.Id))
                {
                    return true;
                }

                // The current flag and the whole label list replace what the config held.
                config.IncludeOriginalLabel = _includeOriginalLabel;
                config.CustomLabels = _customLabels?.DeepCopy() ?? new ObservableCollection<CustomLabelDefinition>();

                // The entry is matched by the config's Id, so a config found above is replaced
                // rather than added again.
                await _labelReplicationConfigState.AddOrUpdateStateEntryAsync(x => x.Id == config.Id, config);
                CanSave = false;

                // Only explicit saves, made without a label, show the success toast.
                if (customLabel is null)
                {
                    CreateToastNotification(ToastType.Success, "Saved", "");
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error saving label replication config", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, e);
                return false;
            }
        }
        private void LoadAllTemplates()
        {
            // Released in finally, so a failed load never leaves later activations waiting
            // forever.
            _loadTemplatesLock.Wait();

            Logger.LogMessage($"Loading print templates from: {_templateServiceFactory.TemplateFolderPath}");

            try
            {
                RunOnDispatcher(() =>
                {
                    // Dispatcher Invoke is synchronous, so the count logged next reflects this
                    // list.
                    TemplateList = _templateServiceFactory.GetAvailableTemplates(
                        skuId: Guid.Empty,
                        driverTypes: default)
                            .ToObservableCollection();
                });
                Logger.LogMessage($"Loaded '{TemplateList.Count}' print templates");
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading print templates", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, e);
            }
            finally
            {
                _loadTemplatesLock.Release();
            }
        }
        /// <summary>
        /// Async void: callers continue before the labels arrive, and any exception is caught and
        /// logged in here. A null or empty path returns before touching the store.
        /// </summary>
        private async void LoadCustomLabels(string templatePath)
        {
            if (string.IsNullOrEmpty(templatePath))
            {
                return;
            }

            Logger.LogMessage($"Loading custom labels for '{templatePath}'");

            LabelReplicationConfig labelReplicationConfig = null;
            try
            {
                var existingConfigs = await _labelReplicationConfigState.GetStateCollectionAsync();

                labelReplicationConfig = existingConfigs?.FirstOrDefault(x => x.TemplateFilePath.ToLower() == _selectedTemplate.TemplatePath.ToLower())
                    ?.DeepCopy();
                // A template with no stored config gets a fresh one for its path, with default
                // settings.
                labelReplicationConfig ??= new LabelReplicationConfig()
                {
                    TemplateFilePath = templatePath
                };

                // Ensure all custom labels have unique IDs.
                labelReplicationConfig.CustomLabels?
                    .Where(x => x.Id == Guid.Empty)
                    .ForEachAsync(x => x.Id = Guid.NewGuid());
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading label replication config", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, e);
            }

            // When loading failed the config is still null and the shown labels stay untouched.
            if (labelReplicationConfig is null)
            {
                return;
            }

            RunOnDispatcher(() =>
            {
                IncludeOriginalLabel = labelReplicationConfig.IncludeOriginalLabel;

                // Must come before Clear, whose Reset event carries no old items to unsubscribe.
                // The collection handler subscribes the added labels again.
                UntrackLabelEdits();

                CustomLabels.Clear();
                CustomLabels.AddRange(labelReplicationConfig.CustomLabels);
            });
        }
        /// <summary>
        /// Saves first so the dialog works on stored state. Passing the label keeps the save
        /// silent, and skips it when the label is already stored and nothing is unsaved. A failed
        /// save or validation opens no dialog.
        /// </summary>
        public async Task ViewCustomLabel(CustomLabelDefinition customLabel)
        {
            if (await SaveOrUpdateConfig(customLabel))
            {
                _labelReplicationLabelsVm.SetConfig(_selectedTemplate, customLabel);
                ShowDialog(_labelReplicationLabelsVm,  width: 600, height: 700, additionalSettings: new Dictionary<string, object>()
                {
                    { "Title", "" }
                });

                // After the dialog call returns, labels are read from the store again, so changes
                // made through the dialog show here.
                LoadCustomLabels(_selectedTemplate?.TemplatePath);
            }
        }
    }
}
