/*
 * Lists orders that are neither Active nor PartFilled, optionally limited to the printer's place
 * from the stored settings, and narrows that list by a customer order number typed in or read from
 * a barcode scanner. Double-clicking the selected order publishes a message chosen by
 * ListViewActionType: print the order, load its detail, or export it after an export template is
 * picked. CurrentOrder and FilterString are shared between the UI bindings, the scanner handlers
 * and the message handlers. OnActivate starts the scanner and subscribes to the event aggregator,
 * and OnDeactivate undoes both, so scans and ExportTemplateSelectedMessage are only acted on while
 * the view is active.
 */
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.Services;
using Torrimex.Print.Wpf.Services.Messaging.Message;
using Torrimex.Print.Wpf.ViewModels.Configuration;
using Torrimex.Print.Wpf.WpfHelpers;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Messaging.Registration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Torrimex.Print.Wpf.ViewModels
{
    public class OrderItemListViewModel : TorrimexViewModelBase, IHandle<ExportTemplateSelectedMessage>
    {
        /// <summary>
        /// Read by GetAppPlace, which uses only the PrinterPlaceId of the first setting entry.
        /// </summary>
        private readonly IStateMachine<TorrimexSetting> _torrimexSettingState;
        private string _pageName = "Order Printing";

        /// <summary>
        /// Selects both the page title and which branch DblClickAction takes.
        /// </summary>
        private OrderListViewActionType _listViewActionType;
        public override string PageName { get => _pageName; set { _pageName = value; NotifyOfPropertyChange(() => PageName); } }

        /// <summary>
        /// The setter does nothing on an unchanged value; on a change it only raises a notification
        /// through PageName, not for this property itself.
        /// </summary>
        public OrderListViewActionType ListViewActionType { 
            get 
            { 
                return _listViewActionType; 
            } 
            set { 
                if (_listViewActionType != value)
                {
                    _listViewActionType = value;
                    PageName = GetPageName(_listViewActionType);
                }
                
            } 
        }

        private string _filterString;
        public string FilterString { 
            get => _filterString; 
            set { 
                _filterString = value; 
                NotifyOfPropertyChange(() => FilterString); 
            } 
        }

        /// <summary>
        /// Replaced as a whole by LoadOrderListAsync and FilterAsync rather than edited in place,
        /// so the setter's notification is what refreshes the view.
        /// </summary>
        private ObservableCollection<OrderSummaryDto> _orderTypeList = new ObservableCollection<OrderSummaryDto>();
        public ObservableCollection<OrderSummaryDto> OrderList { 
            get => _orderTypeList;
            set 
            {
                _orderTypeList = value;
                NotifyOfPropertyChange(() => OrderList);
            }
        }

        private OrderSummaryDto _currentOrder;
        public OrderSummaryDto CurrentOrder { get => _currentOrder; set { _currentOrder = value; NotifyOfPropertyChange(() => CurrentOrder); } }

        private readonly ExportTemplateListViewModel _exportTemplateListViewModel;

         /// <summary>
         /// Created on the first read and reused afterwards.
         /// </summary>
         private ICommand _dblClickCommand;
        public ICommand DblClickCommand
        {
            get
            {
                if (_dblClickCommand == null)
                    _dblClickCommand = new RelayCommand(DblClickAction);
                return _dblClickCommand;
            }
        }

        /// <summary>
        /// Not readonly because the BarcodeSettingsChangedMessage handler swaps in a new instance.
        /// </summary>
        private IBarcodeScanner _barcodeScanner;
        private readonly IEventAggregator _eventAggregator;
        private readonly IOrderRepo _orderRepo;

        public OrderItemListViewModel(IWindowManager windowManager
            ,ExportTemplateListViewModel exportTemplateListViewModel
            ,ILogService logger
            ,IBarcodeScannerFactory barcodeScannerFactory
            ,IEventAggregator eventAggregator
            ,IOrderRepo orderRepo
            ,IStateMachine<TorrimexSetting> torrimexSettingState) : base (windowManager,logger)
        {
            _exportTemplateListViewModel = exportTemplateListViewModel;
            _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            _eventAggregator = eventAggregator;
            _orderRepo = orderRepo;
            _torrimexSettingState = torrimexSettingState;

            // The action type still has its default value here, so the title comes from
            // GetPageName's default-type case.
            PageName = GetPageName(_listViewActionType);

            // The old scanner is stopped and unhooked before it is replaced, so it can no longer
            // call into this view model. The new instance is not started here; only EnableScanner,
            // called from OnActivate, starts it and hooks its events.
            this.Register<BarcodeSettingsChangedMessage>(m =>
            {
                _barcodeScanner.StopScanner();

                _barcodeScanner.OnNonGs1StringReceived -= _barcodeScanner_OnNonGs1StringReceived;
                _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;

                // this should fire the factory to get a new instance of the scanner
                _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            });
        }

        /// <summary>
        /// The default case and PrintOrderTags give the same title.
        /// </summary>
        private string GetPageName(OrderListViewActionType type)
        {
            switch(type)
            {
                default:
                    return "Order Printing";

                case OrderListViewActionType.PrintOrderTags:
                    return "Order Printing";

                case OrderListViewActionType.PrintOrderTagsAndCreateItems:
                    return "Order Printing and Creating";

                case OrderListViewActionType.ExportOrderTags:
                    return "Export Order Tags";
            }
        }

        /// <summary>
        /// Subscription happens only after the scanner start attempt has finished. Because this
        /// method is async void, the caller does not wait for either step.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();
            await EnableScanner();

            _eventAggregator.Subscribe(this);
        }

        /// <summary>
        /// Undoes OnActivate: the scanner is stopped and its handlers are removed, then this view
        /// model leaves the event aggregator.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            DisableScanner();

            _eventAggregator.Unsubscribe(this);
        }

        /// <summary>
        /// The query always excludes Active and PartFilled orders. With a place P configured, it
        /// becomes state != Active AND state != PartFilled AND (ToPlaceId == P OR FromPlaceId ==
        /// P), so orders going to or coming from that place are both listed. Failures are logged as
        /// critical and shown as an error toast. The list is left unchanged when nothing is found.
        /// </summary>
        public async Task LoadOrderListAsync()
        {
            try
            {
                using (new WaitCursor())
                {
                    var currentStatePlaceId = await GetAppPlace();

                    var query = QueryBuilder<OrderSummaryDto>.NewQuery(s => s.OrderState, OrderStateType.Active, ComparisonOperator.NotEquals)
                        .And(s => s.OrderState, OrderStateType.PartFilled, ComparisonOperator.NotEquals);

                    // Without a configured place, no place clause is added and orders for every
                    // place are returned.
                    if (currentStatePlaceId.HasValue)
                    {
                        query = query
                            .AndOpenGroup()
                            .Or(s => s.ToPlaceId, currentStatePlaceId, ComparisonOperator.Equals)
                            .Or(s => s.FromPlaceId, currentStatePlaceId, ComparisonOperator.Equals)
                            .CloseGroup();
                    }

                    var ordersResult = await _orderRepo.QueryOrders (query.Build ());

                    // A null result changes nothing and shows no message.
                    if (ordersResult != null)
                    {
                        // An empty result keeps the earlier list on screen and only raises an
                        // information toast.
                        if (ordersResult.Any())
                            OrderList = StaticHelpers.ToObservableCollection(ordersResult);
                        else
                            CreateToastNotification(ToastType.Information, "No Results", "No Orders found.");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogMessage(ex.Message.ToString(), Melvetor.Squid.Contract.Enums.ErrorLevel.Critical, ex);
                this.CreateToastNotification(ToastType.Error, "Error", "Unable to Load Orders");
            }
        }

        /// <summary>
        /// Returns null when the settings are missing or empty, or when the first entry's place is
        /// Guid.Empty. Callers then drop the place filter.
        /// </summary>
        private async Task<Guid?> GetAppPlace ()
        {
            var settingsCollection = await _torrimexSettingState.GetStateCollectionAsync ();

            // this may happen the first launch
            if (settingsCollection == null || !settingsCollection.Any () || settingsCollection[0].PrinterPlaceId.Equals (Guid.Empty))
                return null;

            return settingsCollection[0].PrinterPlaceId;
        }

        /// <summary>
        /// Builds the same query as LoadOrderListAsync, plus a customer order number match when
        /// FilterString has text. It is async void and is started from the dispatcher by the
        /// scanner handlers. Unlike LoadOrderListAsync, a failure is not logged; it publishes a
        /// PrintAppErrorMessage reporting that local services could not be reached.
        /// </summary>
        public async void FilterAsync()
        {
            try
            {
                using (new WaitCursor())
                {
                    var currentStatePlaceId = await GetAppPlace ();

                    var query = QueryBuilder<OrderSummaryDto>.NewQuery(s => s.OrderState, OrderStateType.Active, ComparisonOperator.NotEquals)
                        .And(s => s.OrderState, OrderStateType.PartFilled, ComparisonOperator.NotEquals);

                    // A null or empty filter adds no number clause, which gives the same result
                    // set as LoadOrderListAsync.
                    if (!string.IsNullOrEmpty(FilterString))
                    {
                        // Both sides are lower-cased, so the contains match ignores case: the
                        // filter "AB12" matches the order number "xab123".
                        query = query.And(s => s.CustomerOrderNumber.ToLower (), FilterString.ToLower (), ComparisonOperator.Contains);
                    }

                    if (currentStatePlaceId.HasValue)
                    {
                        query = query
                            .AndOpenGroup()
                            .Or(s => s.ToPlaceId, currentStatePlaceId, ComparisonOperator.Equals)
                            .Or(s => s.FromPlaceId, currentStatePlaceId, ComparisonOperator.Equals)
                            .CloseGroup();
                    }

                    var ordersResult = await _orderRepo.QueryOrders(query.Build());

                    if (ordersResult != null)
                    {
                        if (ordersResult.Any ())
                            OrderList = StaticHelpers.ToObservableCollection (ordersResult);
                        else
                        {
                            CreateToastNotification (ToastType.Information, "No Results", "No Orders found.");
                        }
                    }
                }
            }
            catch (Exception)
            {
                this._eventAggregator.PublishOnCurrentThread(new PrintAppErrorMessage(PrintAppErrorType.CouldNotConnectToLocalServices));
            }
        }

        /// <summary>
        /// Does nothing when no order is selected. The order is sent whole for printing, only its
        /// Id is sent for detail loading, and export first needs a template.
        /// </summary>
        private async void DblClickAction(object obj)
        {
            if (CurrentOrder == null)
                return;

            switch (_listViewActionType)
            {
                default:
                    break;

                case OrderListViewActionType.PrintOrderTags:
                    _eventAggregator.PublishOnCurrentThread(new PrintOrderRequestMessage(CurrentOrder));
                    break;

                case OrderListViewActionType.PrintOrderTagsAndCreateItems:
                    _eventAggregator.PublishOnCurrentThread(new OrderDetailLoadMessage { OrderId = CurrentOrder.Id });
                    break;

                case OrderListViewActionType.ExportOrderTags:
                    // Select mode is set before loading so the template list is used for picking a
                    // template.
                    _exportTemplateListViewModel.SelectMode = true;
                    await _exportTemplateListViewModel.LoadExportTemplatesAsync();
                    // With exactly one template, the order is exported with it at once and no
                    // dialog is shown.
                    if (_exportTemplateListViewModel.ExportTemplates.Count == 1)
                    {
                        SendOrderExportMessage();
                        break;
                    }

                    // The dialog is 600 by 700. The export goes ahead only when the dialog returns
                    // true and at least one template is loaded.
                    var result = ShowDialog(_exportTemplateListViewModel, 600, 700);

                    if (result && _exportTemplateListViewModel.ExportTemplates.FirstOrDefault() != null)
                    {
                        SendOrderExportMessage();
                    }
                    break;
            }

        }

        /// <summary>
        /// Always uses the first template in the loaded list, together with the currently selected
        /// order.
        /// </summary>
        private void SendOrderExportMessage()
        {
            var exportModel = _exportTemplateListViewModel.ExportTemplates.FirstOrDefault();
            _eventAggregator.PublishOnCurrentThread(new ExportOrderRequestMessage(CurrentOrder, exportModel));
        }

        /// <summary>
        /// Handlers are attached only when StartScanner reports success. Removing each handler
        /// before adding it keeps a single subscription when the view is activated more than once.
        /// Any exception becomes an error toast instead of leaving OnActivate.
        /// </summary>
        private async Task EnableScanner()
        {
            try
            {
                var started = await _barcodeScanner.StartScanner();
                if (started)
                {
                    _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
                    _barcodeScanner.OnGs1ValuesReceived += _barcodeScanner_OnBarcodeRead;
                    _barcodeScanner.OnNonGs1StringReceived -= _barcodeScanner_OnNonGs1StringReceived;
                    _barcodeScanner.OnNonGs1StringReceived += _barcodeScanner_OnNonGs1StringReceived;
                }
            }
            catch (Exception ex)
            {
                this._eventAggregator.PublishOnCurrentThread(new ToastMessage { Type = ToastType.Error, Title = "Barcode Error", Description = ex.Message });
            }
        }

        /// <summary>
        /// The raw scanned text replaces the filter. Dispatcher.Invoke runs FilterAsync on the UI
        /// thread, where its WaitCursor and OrderList updates happen. The scanner's thread is
        /// blocked only until FilterAsync reaches its first await.
        /// </summary>
        private void _barcodeScanner_OnNonGs1StringReceived(object sender, string e)
        {
            FilterString = e;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                FilterAsync();
            });
        }

        /// <summary>
        /// Stops the current scanner instance and removes this view model's handlers from it.
        /// </summary>
        private void DisableScanner()
        {
            _barcodeScanner.StopScanner();
            _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
            _barcodeScanner.OnNonGs1StringReceived -= _barcodeScanner_OnNonGs1StringReceived;
        }

        private void _barcodeScanner_OnBarcodeRead(object sender, Dictionary<AII, string> gs1Values)
        {
            var filter = string.Empty;
            foreach (KeyValuePair<AII, string> gs1Value in gs1Values)
            {
                // The GS1 values of this scan are joined by spaces and replace any earlier
                // filter text. The whole string is then used as a single contains-match.
                filter += gs1Value.Value + " ";
            }
            // For example, scanned values "0123" and "LOT5" give the filter "0123 LOT5", with the
            // trailing space removed.
            FilterString = filter.Trim();

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                FilterAsync();
            });
        }

        /// <summary>
        /// Exports the selected order with the template carried by the message. This is only
        /// received between OnActivate and OnDeactivate, while the view model is subscribed.
        /// </summary>
        public void Handle(ExportTemplateSelectedMessage message)
        {
            _eventAggregator.PublishOnCurrentThread(new ExportOrderRequestMessage(CurrentOrder, message.ExportTemplate));
        }
    }
}
