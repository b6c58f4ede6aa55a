/*
 * Builds the main print menu as a fixed, ordered list of options, each pairing a label and image
 * with an action that publishes a MenuSelectionChangedMessage carrying one of the injected child
 * view models. Most actions only publish. The three order-list options first set a mode on the one
 * shared OrderItemListVm, and the detail activator sets an order Id before publishing.
 * RefreshMenuAsync later reads stored settings and shows or hides options by matching each stored
 * entry's Id to an option's Id.
 */
using Caliburn.Micro;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using System;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    public class MenuManagerViewModel : TorrimexViewModelBase
    {

        /// <summary>
        /// Settings store read only by RefreshMenuAsync, which uses just the first element of the
        /// collection it returns.
        /// </summary>
        private readonly IStateMachine<TorrimexSetting> _torrimexConfig;
        /// <summary>
        /// Every menu action goes through this aggregator. PublishOnCurrentThread runs subscribers
        /// synchronously on the calling thread.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public AssetItemListViewModel AssetItemListVm { get; }

        public ItemListViewModel ItemListViewModel { get; }

        public AssetTypeListViewModel AssetTypeDataGridViewModel { get; }

        public OrderListViewModel OrderListViewModel { get; }

        /// <summary>
        /// One instance backs three menu options; which mode it runs in depends on the
        /// ListViewActionType last assigned by an activator.
        /// </summary>
        public OrderItemListViewModel OrderItemListVm { get; }
        /// <summary>
        /// Reached only through ActivateOrderDetailView; no option in the menu list calls it.
        /// </summary>
        public OrderDetailViewModel OrderItemDetailVm { get; }
        public FastTaggingViewModel FastTagVm { get; }
        public FastTaggingAndCreateViewModel FastTagCreateVm { get; }
        public PrintFromFileViewModel PrintFromFileVm { get; }

        /// <summary>
        /// Initialized inline so the constructor's Add calls have a collection before any setter
        /// runs.
        /// </summary>
        private TrulyObservableCollection<MenuOptionModel> _menuOptions = new TrulyObservableCollection<MenuOptionModel>();
        public TrulyObservableCollection<MenuOptionModel> MenuOptions
        {
            get => _menuOptions;
            // Replacing the collection drops the options built in the constructor, and
            // RefreshMenuAsync then works on the new instance.
            set
            {
                _menuOptions = value;
                NotifyOfPropertyChange(nameof(MenuOptions));
            }
        }

        public MenuManagerViewModel(
            AssetItemListViewModel assetItemListVm, 
            AssetTypeListViewModel assetTypeListVm, 
            ItemListViewModel itemListVm, 
            OrderListViewModel orderListVm, 
            OrderItemListViewModel orderItemListVm, 
            OrderDetailViewModel orderItemDetailVm, 
            FastTaggingViewModel fastTagVm, 
            FastTaggingAndCreateViewModel fastTagCreateVm,
            PrintFromFileViewModel filePrintVm, 
            IStateMachine<TorrimexSetting> torrimexConfig, 
            IEventAggregator eventAggregator,
            IWindowManager windowManager,
            ILogService logger) : base(windowManager, logger)
        {
            AssetItemListVm = assetItemListVm;
            AssetTypeDataGridViewModel = assetTypeListVm;
            ItemListViewModel = itemListVm;
            OrderListViewModel = orderListVm;
            OrderItemListVm = orderItemListVm;
            OrderItemDetailVm = orderItemDetailVm;
            FastTagVm = fastTagVm;
            FastTagCreateVm = fastTagCreateVm;
            PrintFromFileVm = filePrintVm;
            _torrimexConfig = torrimexConfig;
            _eventAggregator = eventAggregator;

            // Options are shown in the order they are added here. Each TorrimexMenuOption value is
            // the Id that RefreshMenuAsync matches against stored settings, so it must stay unique
            // across options.
            MenuOptions.Add(new MenuOptionModel(
                ActivateSkuTagView,
                TorrimexMenuOption.PrintCategoryTags,
                "Print tags from SKU",
                "/Images/Menu Button Sku.png"));
            MenuOptions.Add(new MenuOptionModel(
                ActivateOrderTagView,
                TorrimexMenuOption.PrintOrderTags,
                "Print tags from Order",
                "/Images/Menu Button Order.png"));
            MenuOptions.Add(new MenuOptionModel(
                ActivateItemTagPrintView,
                TorrimexMenuOption.PrintItemTags,
                "Print a tag for an Asset",
                "/Images/Menu Button Item.png"));
            
            MenuOptions.Add(new MenuOptionModel(
                ActivateSkuItemPrintView, 
                TorrimexMenuOption.PrintAndCreateCategoryItems, 
                "Print tags from SKU and add to system", 
                "/Images/Menu Button Sku New.png"));
            MenuOptions.Add(new MenuOptionModel(
                ActivateOrderItemPrintView, 
                TorrimexMenuOption.PrintAndCreateOrderItems, 
                "Print tags from Order and add to system", 
                "/Images/Menu Button Order New.png"));
            MenuOptions.Add(new MenuOptionModel(
                ActivateOrderTagExportPrintView,
                TorrimexMenuOption.ExportOrderTags,
                "Export tag numbers for Order lines",
                "/Images/Menu Button Order Export.png"));
            // The lambda does the same kind of publish as the named Activate methods; no state
            // needs setting first.
            MenuOptions.Add(new MenuOptionModel(() =>
                {
                    _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(FastTagVm));
                },
                TorrimexMenuOption.FastTagCategoryItems,
                "Quickly scan SKU barcode and print tags",
                "/Images/Menu Button Fast Tag.png"));
            MenuOptions.Add(new MenuOptionModel(() =>
                {
                    _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(FastTagCreateVm));
                },
                TorrimexMenuOption.FastTagAndCreateCategoryItems,
                "Quickly scan SKU barcode and print/create Item", 
                "/Images/Menu Button Fast Tag New.png"));
            MenuOptions.Add(new MenuOptionModel(() =>
                {
                    _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(PrintFromFileVm));
                },
                TorrimexMenuOption.PrintFromFile,
                "Import data from CSV file to print tags", 
                "/Images/Menu Button Import Sku Print.png"));
        }

        public void ActivateSkuTagView()
        {
            _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(AssetTypeDataGridViewModel));
        }

        public void ActivateSkuItemPrintView()
        {
            _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(AssetItemListVm));
        }

        public void ActivateItemTagPrintView()
        {
            _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(ItemListViewModel));
        }

        /// <summary>
        /// OrderId is assigned before publishing so synchronous subscribers already see the chosen
        /// order.
        /// </summary>
        public void ActivateOrderDetailView(Guid orderId)
        {
            OrderItemDetailVm.OrderId = orderId;
            _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(OrderItemDetailVm));
        }

        public void ActivateOrderTagView()
        {
            // The mode must be set before the publish, because handlers run at once and the
            // instance is shared; choosing "Order" after "Order New" overwrites the previous mode.
            OrderItemListVm.ListViewActionType = OrderListViewActionType.PrintOrderTags;
            _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(OrderItemListVm));
        }

        public void ActivateOrderItemPrintView()
        {
            OrderItemListVm.ListViewActionType = OrderListViewActionType.PrintOrderTagsAndCreateItems;
            _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(OrderItemListVm));
        }

        public void ActivateOrderTagExportPrintView()
        {
            OrderItemListVm.ListViewActionType = OrderListViewActionType.ExportOrderTags;
            _eventAggregator.PublishOnCurrentThread(new MenuSelectionChangedMessage(OrderItemListVm));
        }

        public async Task RefreshMenuAsync()
        {
            // A null or empty result returns early and leaves every option's current visibility
            // untouched.
            var result = await _torrimexConfig.GetStateCollectionAsync();
            if (result == null || !result.Any())
            {
                return;
            }
            // Only the first stored setting is applied; any further elements are ignored.
            var loadedSettings = result[0];
            // A null PrintMenuList changes nothing. Options with no stored entry keep their
            // visibility. Stored entries whose Id matches no option are skipped. If two entries
            // share an Id, the later one wins.
            loadedSettings.PrintMenuList?.ForEach(op =>
            {
                // FirstOrDefault updates only the first option with a given Id, which is why the
                // Ids added in the constructor must stay distinct.
                var menuOption = MenuOptions.FirstOrDefault(o => o.Id == op.Id);
                if (menuOption != null)
                {
                    // For example, a stored entry with Id PrintFromFile and IsSelected false hides
                    // the CSV import option, while IsSelected true shows it again.
                    menuOption.IsVisible = op.IsSelected;
                }
            });
        }


    }
}
