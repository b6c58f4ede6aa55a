using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    /// <summary>
    /// Edits the overage added to exported tag numbers: its type (a percentage, or quantity ranges
    /// with their extra count; none until one is chosen), the percentage and the ranges. Only the
    /// first saved setting is used by the export; edits stay on a copy until Save.
    /// </summary>
    public class OverageSettingsViewModel : TorrimexViewModelBase
    {
        private readonly IStateMachine<OverageSettings> _overageSettingsState;
        private OverageSettings _settings = new OverageSettings();
        private ObservableCollection<OverageRange> _ranges = new ObservableCollection<OverageRange>();

        public OverageSettingsViewModel(IWindowManager windowManager, ILogService logger,
            IStateMachine<OverageSettings> overageSettingsState) : base(windowManager, logger)
        {
            _overageSettingsState = overageSettingsState;
        }

        public override string PageName => "Overage Settings";

        public IEnumerable<OverageType> OverageTypes => Enum.GetValues(typeof(OverageType)).Cast<OverageType>();

        /// <summary>
        /// Which overage the export adds.
        /// </summary>
        public OverageType? OverageType
        {
            get => _settings.OverageType;
            set
            {
                _settings.OverageType = value;
                NotifyOfPropertyChange(nameof(OverageType));
            }
        }

        public double Percentage
        {
            get => _settings.Percentage;
            set
            {
                _settings.Percentage = value;
                NotifyOfPropertyChange(nameof(Percentage));
            }
        }

        /// <summary>
        /// The quantity ranges; rows added in the grid become new ranges.
        /// </summary>
        public ObservableCollection<OverageRange> Ranges
        {
            get => _ranges;
            set
            {
                _ranges = value;
                NotifyOfPropertyChange(nameof(Ranges));
            }
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            _settings = (await _overageSettingsState.GetStateCollectionAsync()).FirstOrDefault()?.DeepCopy()
                ?? new OverageSettings { Id = Guid.NewGuid() };
            NotifyOfPropertyChange(nameof(OverageType));
            NotifyOfPropertyChange(nameof(Percentage));
            Ranges = (_settings.Ranges ?? new List<OverageRange>()).ToObservableCollection();
        }

        public async void Save()
        {
            try
            {
                _settings.Ranges = Ranges.ToList();
                await _overageSettingsState.SetStateCollection(new List<OverageSettings> { _settings });
                CreateToastNotification(ToastType.Success, "Saved", "Overage settings saved");
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error saving overage settings", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to save overage settings");
            }
        }
    }
}
