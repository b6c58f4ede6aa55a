/*
 * A wizard that prints an order's tags. Its single page, the template selection, fills the shared
 * _printModel. Completing the wizard reloads the order, registers it with the order processor and
 * publishes one print job per line that still needs tags. The jobs go out as IPrintJob messages,
 * which MainViewModel queues, so the wizard never talks to printers itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Extensions;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.ViewModels.AssetPrintWizard;

namespace Torrimex.Print.Wpf.ViewModels.OrderPrintWizard
{
    /// <summary>
    /// Print tags from an order: pick printer and template, then each order line's labels (its
    /// required count, with the order's details) go to the printer's queue.
    /// </summary>
    public class OrderPrintWizardViewModel : AbstractPrintWizardViewModelBase
    {
        private readonly OrderSummaryDto _order;
        /// <summary>
        /// This one instance is handed to the template selection page to fill, then serves as the
        /// base for every line's model on completion.
        /// </summary>
        private readonly PrintModel _printModel = new PrintModel { PrintType = PrintModelType.PrintOrderTag };
        private readonly IOrderRepo _orderRepo;
        private readonly ISkuRepo _skuRepo;
        private readonly ISubStringService _subStringService;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly IOrderProcessorService _orderProcessorService;
        private readonly IPrintJobFactory _printJobFactory;
        private readonly IEventAggregator _eventAggregator;

        public OrderPrintWizardViewModel(OrderSummaryDto order,
            IOrderRepo orderRepo,
            ISkuRepo skuRepo,
            ISubStringService subStringService,
            ITemplateServiceFactory templateServiceFactory,
            IOrderProcessorService orderProcessorService,
            IPrintJobFactory printJobFactory,
            IEventAggregator eventAggregator,
            Func<PrintModel, TemplateSelectionViewModel> templateSelectionFactory)
        {
            _order = order;
            _orderRepo = orderRepo;
            _skuRepo = skuRepo;
            _subStringService = subStringService;
            _templateServiceFactory = templateServiceFactory;
            _orderProcessorService = orderProcessorService;
            _printJobFactory = printJobFactory;
            _eventAggregator = eventAggregator;
            // Set before the pages are built, so the template page sees the order id from the
            // start.
            _printModel.OrderId = order.Id;
            DisplayName = "Melvetor Print - Order " + order.CustomerOrderNumber;
            Pages = new ObservableCollection<TorrimexWizardViewModelBase> { templateSelectionFactory(_printModel) };
        }

        /// <summary>
        /// Loads the order's lines and queues a print job for each line still needing tags.
        /// </summary>
        protected override async void CompletePrintWizardAction()
        {
            IsLoading = true;
            try
            {
                // Reloaded by id instead of using the summary, so the required counts are current
                // at completion time.
                var order = await _orderRepo.GetOrderById(_order.Id);
                // The order is registered with the processor before any of its jobs is published.
                _orderProcessorService.AddOrderToProcessor(order);
                // Lines needing zero or fewer tags are skipped.
                foreach (var line in order.OrderSkuList.Where(l => l.RequiredCount > 0))
                {
                    // Ceiling rounds a fractional count up to whole labels: 2.3 gives 3, and 4
                    // stays 4.
                    var model = await _printModel.ToOrderLinePrintModelAsync(order, line, (int)Math.Ceiling(line.RequiredCount),
                        _skuRepo, _subStringService, _templateServiceFactory);
                    // Each job is published on the current thread; MainViewModel's handler is
                    // async void, so publishing does not wait for the queueing to finish.
                    _eventAggregator.PublishOnCurrentThread(_printJobFactory.Create(model));
                }
                // Reached only when every line was published; any exception skips it and shows an
                // error toast instead.
                base.CompletePrintWizardAction();
            }
            catch (Exception e)
            {
                _eventAggregator.PublishOnCurrentThread(new ToastMessage { Type = ToastType.Error, Title = "Print Error", Description = e.Message });
            }
            finally
            {
                // Runs on both success and failure, so the loading state always ends.
                IsLoading = false;
            }
        }
    }
}
