using System;
using Caliburn.Micro;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.ViewModels.AssetPrintWizard;

namespace Torrimex.Print.Wpf.ViewModels.AssetItemPrintWizard
{
    /// <summary>
    /// Print tags from a SKU and add the items to the system: the SKU print wizard with a print
    /// type that creates an item for each printed tag (for an order's line when one is given).
    /// </summary>
    public class AssetItemPrintWizardViewModel : AssetPrintWizardViewModel
    {
        public AssetItemPrintWizardViewModel(PrintModel printModel,
            IPrintJobFactory printJobFactory,
            IEventAggregator eventAggregator,
            Func<PrintModel, TemplateSelectionViewModel> templateSelectionFactory,
            Func<PrintModel, ItemPropertiesViewModel> itemPropertiesFactory,
            Func<PrintModel, int, ItemQtyViewModel> itemQtyFactory,
            OrderDetailDto orderDetail = null)
            : base(printModel, printJobFactory, eventAggregator, templateSelectionFactory, itemPropertiesFactory, itemQtyFactory)
        {
            OrderDetail = orderDetail;
            printModel.OrderId = orderDetail?.Id;
            printModel.PrintType = orderDetail == null ? PrintModelType.PrintSkuTagAndCreateItem : PrintModelType.PrintOrderTagAndCreateItem;
        }

        /// <summary>
        /// The order the items are printed for; null for a plain SKU.
        /// </summary>
        public OrderDetailDto OrderDetail { get; }
    }
}
