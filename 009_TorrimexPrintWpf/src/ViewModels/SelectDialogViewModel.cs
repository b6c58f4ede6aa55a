/*
 * A dialog that searches places by name and returns one. Every activation runs Filter, which
 * queries the place repository with the current filter text and replaces Items with the result.
 * Select closes with true once an item is chosen, and the caller reads SelectedItem. Cancel closes
 * with false.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.Wpf.Ioc;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.WpfHelpers;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// A dialog that finds and picks one entry (a place) by name; it closes with true once one is
    /// picked.
    /// </summary>
    public class SelectDialogViewModel : TorrimexViewModelBase
    {
        private readonly IPlaceRepo _placeRepo;
        private string _filterString;
        private ObservableCollection<PlaceSummaryDto> _items = new ObservableCollection<PlaceSummaryDto>();
        private PlaceSummaryDto _selectedItem;

        public SelectDialogViewModel(IWindowManager windowManager, ILogService logger, SelectDialogViewModelType selectType, IPlaceRepo placeRepo)
            : base(windowManager, logger)
        {
            SelectType = selectType;
            _placeRepo = placeRepo;
        }

        public SelectDialogViewModelType SelectType { get; }

        public override string PageName => "Select Place";

        public string FilterString
        {
            get => _filterString;
            set
            {
                _filterString = value;
                NotifyOfPropertyChange(nameof(FilterString));
            }
        }

        public ObservableCollection<PlaceSummaryDto> Items
        {
            get => _items;
            set
            {
                _items = value;
                NotifyOfPropertyChange(nameof(Items));
            }
        }

        public PlaceSummaryDto SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
                // CanSelect depends on SelectedItem, so the Select guard must be re-checked on
                // every change.
                NotifyOfPropertyChange(nameof(CanSelect));
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Each activation reloads the list using whatever filter text is set at that moment.
            Filter();
        }

        /// <summary>
        /// Lists the places whose name holds the filter text (all places without one).
        /// </summary>
        public async void Filter()
        {
            try
            {
                using (new WaitCursor())
                {
                    // Empty or null filter text lists every place. Otherwise both the name and the
                    // text are lowercased for a case-insensitive contains match, e.g. "nor"
                    // matches "North Dock". TakeAll asks for all matches without paging.
                    var query = string.IsNullOrEmpty(FilterString)
                        ? QueryBuilder<PlaceSummaryDto>.NewQuery().TakeAll()
                        : QueryBuilder<PlaceSummaryDto>.NewQuery(p => p.Name.ToLower(), FilterString.ToLower(), ComparisonOperator.Contains).TakeAll();
                    // A new collection replaces the old one; SelectedItem keeps its previous value
                    // and is not cleared.
                    Items = (await _placeRepo.QueryPlaces(query.Build())).ToObservableCollection();
                }
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading places", ErrorLevel.Error, e);
                // On failure the previous Items stay in place, so the user still sees the last
                // list.
                CreateToastNotification(ToastType.Error, "Error", "Unable to load places");
            }
        }

        public bool CanSelect => SelectedItem != null;

        public void Select()
        {
            // Only reachable when CanSelect is true, so a place is always selected when the dialog
            // closes with true.
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
