/*
 * Declares factory interfaces that create wizard, dialog and reconnect view models from arguments
 * known only at run time. It also declares an async search repository that returns results for a
 * query string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Extensions;
using Torrimex.Print.Wpf.ViewModels;
using Torrimex.Print.Wpf.ViewModels.AssetItemPrintWizard;
using Torrimex.Print.Wpf.ViewModels.AssetPrintWizard;
using Torrimex.Print.Wpf.ViewModels.Configuration;
using Torrimex.Print.Wpf.ViewModels.ItemPrintWizard;
using Torrimex.Print.Wpf.ViewModels.OrderBatchPrintAndCreateWizard;
using Torrimex.Print.Wpf.ViewModels.OrderPrintWizard;

namespace Torrimex.Print.Wpf.Ioc
{
    public interface IOrderPrintWizardViewModelFactory
    {
        OrderPrintWizardViewModel Create(OrderSummaryDto orderDto);
        /// <summary>
        /// This overload of Create takes order details and their SKUs instead of an order summary.
        /// The compiler picks the overload from the argument types.
        /// </summary>
        OrderBatchPrintAndCreateWizardViewModel Create(OrderDetailDto order, List<ReadOrderSkuDto> orderSkus);
    }

    public interface IAssetPrintWizardViewModelFactory
    {
        AssetPrintWizardViewModel Create(PrintModel printModel);
    }

    public interface IAssetItemPrintWizardViewModelFactory
    {
        /// <summary>
        /// orderDetail defaults to null, so callers without an order can pass only the print model
        /// and quantity.
        /// </summary>
        AssetItemPrintWizardViewModel Create(PrintModel printModel, int qty, OrderDetailDto orderDetail = null);
    }

    public interface IItemPrintWizardViewModelFactory
    {
        ItemPrintWizardViewModel Create(List<ExtendedItemSummaryDto> summaryDto);
    }

    public interface ISelectDialogViewModelFactory
    {
        SelectDialogViewModel Create(SelectDialogViewModelType selectType);
    }

    public interface ITorrimexSearchRepo
    {
        /// <summary>
        /// The search runs asynchronously and returns a list of results for the query text.
        /// </summary>
        Task<List<SearchResult>> Search(string query);
    }

    public interface IReconnectViewModelFactory
    {
        ReconnectViewModel Create();
    }
}
