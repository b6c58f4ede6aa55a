/*
 * Builds a case-insensitive name search combined by Or with a tag-number search, runs it through
 * the item repository, and wraps each result in ExtendedItemSummaryDto, whose IsSelected flag the
 * view's tick boxes set. Print collects the ticked items and passes them to the item print wizard
 * factory.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.Wpf.Extensions;
using Torrimex.Print.Wpf.Ioc;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.WpfHelpers;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// Print a tag for an asset: finds items by name or tag number, and prints the ticked ones
    /// through the item print wizard.
    /// </summary>
    public class ItemListViewModel : TorrimexViewModelBase
    {
        private readonly IItemRepo _itemRepo;
        private readonly IItemPrintWizardViewModelFactory _itemPrintWizardFactory;
        private string _filterString;
        private ObservableCollection<ExtendedItemSummaryDto> _itemList = new ObservableCollection<ExtendedItemSummaryDto>();

        public ItemListViewModel(IWindowManager windowManager, ILogService logger, IItemRepo itemRepo,
            IItemPrintWizardViewModelFactory itemPrintWizardFactory) : base(windowManager, logger)
        {
            _itemRepo = itemRepo;
            _itemPrintWizardFactory = itemPrintWizardFactory;
        }

        public override string PageName => "Item Printing";

        public string FilterString
        {
            get => _filterString;
            set
            {
                _filterString = value;
                NotifyOfPropertyChange(nameof(FilterString));
            }
        }

        public ObservableCollection<ExtendedItemSummaryDto> ItemList
        {
            get => _itemList;
            set
            {
                _itemList = value;
                NotifyOfPropertyChange(nameof(ItemList));
            }
        }

        /// <summary>
        /// Lists the items whose name or tag number holds the filter text.
        /// </summary>
        public async void Filter()
        {
            // An empty filter returns without querying, so the list keeps its previous results;
            // unlike the SKU page, there is no list-everything search.
            if (string.IsNullOrEmpty(FilterString))
            {
                return;
            }
            try
            {
                using (new WaitCursor())
                {
                    // The name is lowercased on both sides, but the tag number is compared with
                    // the text as typed. For example, the filter "AB12" matches a name holding
                    // "ab12" in any case, or a tag number containing "AB12".
                    var query = QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Name.ToLower(), FilterString.ToLower(), ComparisonOperator.Contains)
                        .Or(i => i.TagNumber, FilterString, ComparisonOperator.Contains)
                        .TakeAll();
                    var items = await _itemRepo.QueryItems(query.Build());
                    // The repository returns plain summaries; wrapping gives each row its own
                    // selection flag, and a new search replaces the rows and with them any ticks.
                    ItemList = items.Select(i => new ExtendedItemSummaryDto(i)).ToObservableCollection();
                    if (ItemList.Count == 0)
                    {
                        CreateToastNotification(ToastType.Information, "No Results", "No Items found.");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading items", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to load items");
            }
        }

        /// <summary>
        /// Opens the print wizard for the ticked items.
        /// </summary>
        public void Print()
        {
            // ToList fixes the set of items handed to the wizard.
            var selected = ItemList.Where(i => i.IsSelected).ToList();
            if (!selected.Any())
            {
                SetValidationFailedState("Tick the items to print");
                return;
            }
            // The modal wizard returns when it closes, and the ticks stay as they were.
            WindowManager.ShowDialog(_itemPrintWizardFactory.Create(selected));
        }
    }
}
