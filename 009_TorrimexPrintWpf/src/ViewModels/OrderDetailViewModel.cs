/*
 * Shows one order and its lines for printing. The caller sets OrderId before activation,
 * OnActivate loads the order from the repository and fills OrderLines, and Print opens the order
 * print wizard with the loaded order and a copy of its lines. A load failure is logged and
 * published as a ServerDown error, which the main window turns into the reconnect dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Ioc;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.WpfHelpers;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// Print tags from an order and add them to the system: shows the order's lines and opens the
    /// batch print-and-create wizard for them.
    /// </summary>
    public class OrderDetailViewModel : TorrimexViewModelBase
    {
        private readonly IOrderRepo _orderRepo;
        private readonly IOrderPrintWizardViewModelFactory _orderPrintWizardFactory;
        private readonly IEventAggregator _eventAggregator;
        private OrderDetailDto _order;
        /// <summary>
        /// Starts empty rather than null, so Print's Any() check works before or without a load.
        /// </summary>
        private ObservableCollection<ReadOrderSkuDto> _orderLines = new ObservableCollection<ReadOrderSkuDto>();

        public OrderDetailViewModel(IWindowManager windowManager, ILogService logger, IOrderRepo orderRepo,
            IOrderPrintWizardViewModelFactory orderPrintWizardFactory, IEventAggregator eventAggregator) : base(windowManager, logger)
        {
            _orderRepo = orderRepo;
            _orderPrintWizardFactory = orderPrintWizardFactory;
            _eventAggregator = eventAggregator;
        }

        public override string PageName => "Order Printing and Creating";

        /// <summary>
        /// The order to show; loaded on activation.
        /// </summary>
        public Guid OrderId { get; set; }

        public OrderDetailDto Order
        {
            get => _order;
            set
            {
                _order = value;
                NotifyOfPropertyChange(nameof(Order));
                // OrderNumber is derived from Order, so its binding must be told as well.
                NotifyOfPropertyChange(nameof(OrderNumber));
            }
        }

        public string OrderNumber => Order?.CustomerOrderNumber;

        public ObservableCollection<ReadOrderSkuDto> OrderLines
        {
            get => _orderLines;
            set
            {
                _orderLines = value;
                NotifyOfPropertyChange(nameof(OrderLines));
            }
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            try
            {
                // The wait cursor is restored when the block is left, including when the load
                // throws.
                using (new WaitCursor())
                {
                    Order = await _orderRepo.GetOrderById(OrderId);
                    // A null order or a missing line list gives an empty collection, so Print then
                    // fails validation instead of throwing.
                    OrderLines = (Order?.OrderSkuList ?? Enumerable.Empty<ReadOrderSkuDto>()).ToObservableCollection();
                }
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading order", ErrorLevel.Error, e);
                // Any exception, not only a network fault, is reported as ServerDown.
                _eventAggregator.PublishOnCurrentThread(new PrintAppErrorMessage(PrintAppErrorType.ServerDown));
            }
        }

        /// <summary>
        /// Opens the batch print-and-create wizard for the order's lines.
        /// </summary>
        public void Print()
        {
            // This also covers an order whose load failed or returned nothing.
            if (Order == null || !OrderLines.Any())
            {
                SetValidationFailedState("The order has no lines to print");
                return;
            }
            // ToList hands the wizard a snapshot of the lines, not the bound collection.
            WindowManager.ShowDialog(_orderPrintWizardFactory.Create(Order, OrderLines.ToList()));
        }
    }
}
