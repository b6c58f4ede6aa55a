/*
 * The wizard has a single page, a TemplateSelectionViewModel built around this view model's own
 * print model, so the printer and template chosen there are already on that model when the wizard
 * completes. Completion clones the model for each item and fills in the item's name, SKU, existing
 * tag number and the template substrings taken from its details. It then publishes one print job
 * per item on the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Extensions;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.ViewModels.AssetPrintWizard;

namespace Torrimex.Print.Wpf.ViewModels.ItemPrintWizard
{
    /// <summary>
    /// Print a tag for existing items: pick printer and template, then each item's label is printed
    /// with its own tag number and properties.
    /// </summary>
    public class ItemPrintWizardViewModel : AbstractPrintWizardViewModelBase
    {
        private readonly List<ExtendedItemSummaryDto> _items;
        /// <summary>
        /// Only the print type is set here; Printer and PrintTemplate arrive from the selection
        /// page's IsValid.
        /// </summary>
        private readonly PrintModel _printModel = new PrintModel { PrintType = PrintModelType.PrintItemTag };
        private readonly IItemRepo _itemRepo;
        private readonly ISubStringService _subStringService;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly IPrintJobFactory _printJobFactory;
        private readonly IEventAggregator _eventAggregator;

        public ItemPrintWizardViewModel(List<ExtendedItemSummaryDto> items,
            IItemRepo itemRepo,
            ISubStringService subStringService,
            ITemplateServiceFactory templateServiceFactory,
            IPrintJobFactory printJobFactory,
            IEventAggregator eventAggregator,
            Func<PrintModel, TemplateSelectionViewModel> templateSelectionFactory)
        {
            _items = items;
            _itemRepo = itemRepo;
            _subStringService = subStringService;
            _templateServiceFactory = templateServiceFactory;
            _printJobFactory = printJobFactory;
            _eventAggregator = eventAggregator;
            Pages = new ObservableCollection<TorrimexWizardViewModelBase> { templateSelectionFactory(_printModel) };
        }

        /// <summary>
        /// Queues one label per item, reprinting its existing tag number.
        /// </summary>
        protected override async void CompletePrintWizardAction()
        {
            IsLoading = true;
            try
            {
                foreach (var item in _items)
                {
                    // Each item works on a clone, so setting its fields does not change the shared
                    // model.
                    var model = _printModel.Clone();
                    model.Name = item.Name;
                    model.Description = item.SkuName;
                    model.ExistingItemTag = item.TagNumber;
                    model.SkuSummary = new SkuSummaryDto { Id = item.SkuId, Name = item.SkuName };
                    model.PrintQuantity = 1;
                    // Item details are fetched one at a time, awaited inside the loop, and turned
                    // into substrings that the template's service merges with the template's own.
                    var properties = _subStringService.GetSubStringList(await _itemRepo.GetItemDetail(item.Id));
                    model.PrintProperties = _templateServiceFactory.Resolve(model.PrintTemplate.TemplateType)
                        .CombineWithTemplateSubstrings(properties, model.PrintTemplate.TemplatePath);
                    _eventAggregator.PublishOnCurrentThread(_printJobFactory.Create(model));
                }
                // The base completion runs only after every job is published; an exception skips
                // it and shows a toast instead, and jobs published before the failure are not
                // withdrawn.
                base.CompletePrintWizardAction();
            }
            catch (Exception e)
            {
                _eventAggregator.PublishOnCurrentThread(new ToastMessage { Type = ToastType.Error, Title = "Print Error", Description = e.Message });
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
