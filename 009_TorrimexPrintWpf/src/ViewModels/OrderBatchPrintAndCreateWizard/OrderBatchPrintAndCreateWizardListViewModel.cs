using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Extensions;
using Torrimex.Print.Wpf.ViewModels.AssetPrintWizard;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels.OrderBatchPrintAndCreateWizard
{
    /// <summary>
    /// The batch wizard's page: the order lines to print and create (all ticked at first, each
    /// with the count it still needs), and the printer and template to use.
    /// </summary>
    public class OrderBatchPrintAndCreateWizardListViewModel : TorrimexWizardViewModelBase
    {
        private readonly OrderDetailDto _order;
        private readonly PrintModel _printModel = new PrintModel { PrintType = PrintModelType.PrintOrderTagAndCreateItem };
        private readonly ISkuRepo _skuRepo;
        private readonly ISubStringService _subStringService;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly IOrderProcessorService _orderProcessorService;

        public OrderBatchPrintAndCreateWizardListViewModel(IWindowManager windowManager,
            ILogService logger,
            OrderDetailDto order,
            List<ReadOrderSkuDto> orderSkus,
            ISkuRepo skuRepo,
            ISubStringService subStringService,
            ITemplateServiceFactory templateServiceFactory,
            IOrderProcessorService orderProcessorService,
            Func<PrintModel, TemplateSelectionViewModel> templateSelectionFactory) : base(windowManager, logger)
        {
            _order = order;
            _skuRepo = skuRepo;
            _subStringService = subStringService;
            _templateServiceFactory = templateServiceFactory;
            _orderProcessorService = orderProcessorService;
            _printModel.OrderId = order.Id;
            OrderLines = orderSkus
                .Select(s => new ActionableReadOrderSkuDto(s, order.OrderState) { IsSelected = true })
                .ToObservableCollection();
            TemplateSelection = templateSelectionFactory(_printModel);
        }

        public override string PageName => "Order Lines";

        /// <summary>
        /// The order's number, shown as the page heading.
        /// </summary>
        public string OrderNumber => _order.CustomerOrderNumber;

        public ObservableCollection<ActionableReadOrderSkuDto> OrderLines { get; }

        /// <summary>
        /// Printer and template choice, shown inside this page.
        /// </summary>
        public TemplateSelectionViewModel TemplateSelection { get; }

        protected override void OnActivate()
        {
            base.OnActivate();
            ScreenExtensions.TryActivate(TemplateSelection);
        }

        internal override bool IsValid()
        {
            if (!OrderLines.Any(l => l.IsSelected))
            {
                SetValidationFailedState("Select at least one order line");
                return false;
            }
            return TemplateSelection.IsValid();
        }

        /// <summary>
        /// One print model per ticked line, for the tags the line still needs (required less
        /// allocated); the order joins the order processor, which records the printed tags.
        /// </summary>
        public async Task<List<PrintModel>> GetPrintModelsAsync()
        {
            _orderProcessorService.AddOrderToProcessor(_order);
            var printModels = new List<PrintModel>();
            foreach (var line in OrderLines.Where(l => l.IsSelected))
            {
                var quantity = (int)Math.Ceiling(line.SkuDto.RequiredCount - line.AllocatedCount);
                if (quantity > 0)
                {
                    printModels.Add(await _printModel.ToOrderLinePrintModelAsync(_order, line.SkuDto, quantity,
                        _skuRepo, _subStringService, _templateServiceFactory));
                }
            }
            return printModels;
        }
    }
}
