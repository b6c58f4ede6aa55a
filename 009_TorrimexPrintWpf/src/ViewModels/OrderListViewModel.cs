/*
 * Lists active orders, filtered by typed text or by a barcode scan, and sends the selected order
 * to the print wizard through the event aggregator. The scanner is started when the view activates
 * and stopped when it deactivates, and its two events both write FilterString and reload the list.
 * LoadOrderList turns the filter text into a REST query that always restricts results to Active
 * orders. A barcode settings message swaps in a new scanner instance, which is then started on the
 * next activation.
 */
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.Views;
using Torrimex.Print.Wpf.WpfHelpers;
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
    public class OrderListViewModel : TorrimexViewModelBase
    {

        /// <summary>
        /// Not readonly because the settings-change handler replaces it with a new scanner from the
        /// factory.
        /// </summary>
        private IBarcodeScanner _barcodeScanner;
        private readonly IEventAggregator _eventAggregator;
        private readonly IOrderRepo _orderRepo;

        public override string PageName { get { return "Order Printing"; } }
        private ObservableCollection<OrderSummaryDto> _orderList = new ObservableCollection<OrderSummaryDto>();
        private string _filterString;
        private OrderSummaryDto _currentOrder;
        private ICommand _dblClickCommand;


        public OrderListViewModel(IWindowManager windowManager, ILogService logger, IEventAggregator eventAggregator, IOrderRepo orderRepo, IBarcodeScannerFactory barcodeScannerFactory) : base(windowManager, logger)
        {
            _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            _eventAggregator = eventAggregator;
            _orderRepo = orderRepo;
            // Stops the old scanner and detaches both handlers before replacing it, so the old
            // instance no longer updates this view model; the new one gets its handlers in
            // EnableScanner.
            this.Register<BarcodeSettingsChangedMessage>(m =>
            {
                _barcodeScanner.StopScanner();
                _barcodeScanner.OnNonGs1StringReceived -= _barcodeScanner_OnNonGs1StringReceived;
                _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
                _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            });
        }


        /// <summary>
        /// Declared async void because it overrides a void method; scanner start failures are
        /// handled inside EnableScanner.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();
            await EnableScanner();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            DisableScanner();
        }
        /// <summary>
        /// Handlers are attached only when StartScanner reports success; any exception is shown as
        /// an error toast instead of being rethrown.
        /// </summary>
        private async Task EnableScanner()
        {
            try
            {
                bool isStarted = await _barcodeScanner.StartScanner();
                if (isStarted)
                {
                    // Removing each handler before adding it keeps a single subscription when the
                    // view is activated several times.
                    _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
                    _barcodeScanner.OnGs1ValuesReceived += _barcodeScanner_OnBarcodeRead;
                    _barcodeScanner.OnNonGs1StringReceived -= _barcodeScanner_OnNonGs1StringReceived;
                    _barcodeScanner.OnNonGs1StringReceived += _barcodeScanner_OnNonGs1StringReceived;
                }
            }
            catch (Exception ex)
            {
                _eventAggregator.PublishOnCurrentThread(new ToastMessage() { Type = ToastType.Error, Title = "Barcode Error", Description = ex.Message });
            }           
        }

        private void DisableScanner()
        {
            _barcodeScanner.StopScanner();
            _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
            _barcodeScanner.OnNonGs1StringReceived -= _barcodeScanner_OnNonGs1StringReceived;
        }

        /// <summary>
        /// The raw scanned text becomes the filter as it is, replacing anything typed.
        /// </summary>
        private void _barcodeScanner_OnNonGs1StringReceived(object sender, string e)
        {
            FilterString = e;
            LoadOrderList(FilterString);
        }

        /// <summary>
        /// GS1 values from one scan replace the existing filter, joined by single spaces. For
        /// example, values "A" and "B" give "A B".
        /// </summary>
        private void _barcodeScanner_OnBarcodeRead(object sender, Dictionary<AII, string> gs1Values)
        {
            FilterString = string.Empty;
            foreach (var gs1 in gs1Values)
            {
                FilterString += gs1.Value + " ";
            }
            FilterString = FilterString.Trim();

            // Runs the reload on the UI dispatcher, because it replaces OrderList, which is bound
            // to the view.
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                LoadOrderList(FilterString);
            }));


        }

        /// <summary>
        /// A null or empty filter queries every Active order. Otherwise it also matches
        /// CustomerOrderNumber, with both sides lower-cased, using Like, so "ABC12" and "abc12"
        /// give the same query.
        /// </summary>
        public async Task LoadOrderList(string filter = null)
        {
            try
            {
                // Scopes the wait cursor to the query and the update of the list.
                using (new WaitCursor())
                {
                    if (string.IsNullOrEmpty(filter))
                        filter = QueryBuilder<OrderSummaryDto>
                        .NewQuery<Torrimex.Client.Model.Enums.OrderStateType>(
                        s => s.OrderState,
                        Client.Model.Enums.OrderStateType.Active, ComparisonOperator.Equal)
                        .Build().AsRestQuery();
                    else
                        filter = QueryBuilder<OrderSummaryDto>
                       .NewQuery<Torrimex.Client.Model.Enums.OrderStateType>(
                       s => s.OrderState,
                       Client.Model.Enums.OrderStateType.Active, ComparisonOperator.Equal)
                       .And(s => s.CustomerOrderNumber.ToLower(), filter.ToLower(), ComparisonOperator.Like)
                       .Build().AsRestQuery();

                    PageResult<OrderSummaryDto> pr = await _orderRepo.QueryOrders(filter);

                    // A null result leaves the list unchanged. An empty result shows a toast and
                    // also keeps the previous rows on screen.
                    if (pr != null)
                    {
                        if (pr.Any())
                        {
                            OrderList = pr.ToObservableCollection();
                        }
                        else
                        {
                            CreateToastNotification(ToastType.Information, "No Results", "No Orders found.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                _eventAggregator.PublishOnCurrentThread(new PrintAppErrorMessage(PrintAppErrorType.ConnectionIssue, null));
            }
        }


        public ObservableCollection<OrderSummaryDto> OrderList
        {
            get { return _orderList; }
            // Replaces the whole collection and raises a change notification, so the view rebinds
            // to the new rows.
            set
            {
                _orderList = value;
                NotifyOfPropertyChange(() => OrderList);
            }
        }

        public OrderSummaryDto CurrentOrder
        {
            get
            {
                return _currentOrder;
            }

            set
            {
                _currentOrder = value;
                NotifyOfPropertyChange(()=> CurrentOrder);
            }
        }

        public string FilterString
        {
            get
            {
                return _filterString;
            }

            set
            {
                _filterString = value;
                NotifyOfPropertyChange(()=> FilterString);
            }
        }

        /// <summary>
        /// Queries using the current filter text, so an empty box loads all Active orders.
        /// </summary>
        public async void FilterAction()
        {
            await LoadOrderList(_filterString);
        }

        public async void GetOrderListAction()
        {
            await LoadOrderList();
        }

        /// <summary>
        /// Does nothing when no order is selected; otherwise asks the print wizard to open for
        /// CurrentOrder.
        /// </summary>
        public void OpenPrintWizardAction()
        {
            if (CurrentOrder != null)
            {
                _eventAggregator.PublishOnCurrentThread(new PrintOrderRequestMessage(CurrentOrder));
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards; a double-click does the same thing as
        /// OpenPrintWizardAction.
        /// </summary>
        public ICommand DblClickCommand
        {
            get
            {
                if (_dblClickCommand == null)
                {
                        _dblClickCommand = new RelayCommand(DblClickAction);
                }
                return _dblClickCommand;
            }
        }

        private void DblClickAction(object obj)
        {
            OpenPrintWizardAction();
        }
    }
}
