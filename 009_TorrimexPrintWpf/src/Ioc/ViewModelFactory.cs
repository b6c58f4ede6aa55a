/*
 * Implements several factory interfaces by resolving each view model from the Autofac lifetime
 * scope it was given, passing the runtime data as typed parameters so the container supplies every
 * other constructor dependency. Each Create overload matches one view model. The batch wizard is
 * built in two steps, and the asset-item overload sets the print quantity before resolving.
 */
using System.Collections.Generic;
using Autofac;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Extensions;
using Torrimex.Print.Wpf.ViewModels;
using Torrimex.Print.Wpf.ViewModels.AssetItemPrintWizard;
using Torrimex.Print.Wpf.ViewModels.AssetPrintWizard;
using Torrimex.Print.Wpf.ViewModels.ItemPrintWizard;
using Torrimex.Print.Wpf.ViewModels.OrderBatchPrintAndCreateWizard;
using Torrimex.Print.Wpf.ViewModels.OrderPrintWizard;

namespace Torrimex.Print.Wpf.Ioc
{
    /// <summary>
    /// Builds the wizards and dialogs from the container, handing them their runtime data.
    /// </summary>
    public class ViewModelFactory : IOrderPrintWizardViewModelFactory, IAssetPrintWizardViewModelFactory,
        IAssetItemPrintWizardViewModelFactory, IItemPrintWizardViewModelFactory, ISelectDialogViewModelFactory,
        IReconnectViewModelFactory
    {
        private readonly ILifetimeScope _scope;

        public ViewModelFactory(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public OrderPrintWizardViewModel Create(OrderSummaryDto orderDto)
            => _scope.Resolve<OrderPrintWizardViewModel>(TypedParameter.From(orderDto));

        /// <summary>
        /// Resolves the list view model first with the order and its SKUs, then hands that instance
        /// to the wizard as its typed parameter, so the wizard gets the order data only through the
        /// list.
        /// </summary>
        public OrderBatchPrintAndCreateWizardViewModel Create(OrderDetailDto order, List<ReadOrderSkuDto> orderSkus)
            => _scope.Resolve<OrderBatchPrintAndCreateWizardViewModel>(TypedParameter.From(
                _scope.Resolve<OrderBatchPrintAndCreateWizardListViewModel>(TypedParameter.From(order), TypedParameter.From(orderSkus))));

        public AssetPrintWizardViewModel Create(PrintModel printModel)
            => _scope.Resolve<AssetPrintWizardViewModel>(TypedParameter.From(printModel));

        public AssetItemPrintWizardViewModel Create(PrintModel printModel, int qty, OrderDetailDto orderDetail = null)
        {
            // The quantity is written onto the model before the wizard is resolved, so the wizard
            // receives it already set; AssetItemListViewModel passes 1.
            printModel.PrintQuantity = qty;
            // An order detail is passed only when one is given; with null the wizard is resolved
            // with the print model alone.
            return orderDetail == null
                ? _scope.Resolve<AssetItemPrintWizardViewModel>(TypedParameter.From(printModel))
                : _scope.Resolve<AssetItemPrintWizardViewModel>(TypedParameter.From(printModel), TypedParameter.From(orderDetail));
        }

        public ItemPrintWizardViewModel Create(List<ExtendedItemSummaryDto> summaryDto)
            => _scope.Resolve<ItemPrintWizardViewModel>(TypedParameter.From(summaryDto));

        public SelectDialogViewModel Create(SelectDialogViewModelType selectType)
            => _scope.Resolve<SelectDialogViewModel>(TypedParameter.From(selectType));

        public ReconnectViewModel Create()
            => _scope.Resolve<ReconnectViewModel>();
    }
}
