using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.ViewModels.AssetItemPrintWizard;

namespace Torrimex.Print.Wpf.ViewModels.AssetPrintWizard
{
    /// <summary>
    /// Print tags from a SKU: pick printer and template, fill the label properties, set the count,
    /// then the print job goes to the printer's queue.
    /// </summary>
    public class AssetPrintWizardViewModel : AbstractPrintWizardViewModelBase
    {
        private readonly IPrintJobFactory _printJobFactory;
        private readonly IEventAggregator _eventAggregator;

        public AssetPrintWizardViewModel(PrintModel printModel,
            IPrintJobFactory printJobFactory,
            IEventAggregator eventAggregator,
            Func<PrintModel, TemplateSelectionViewModel> templateSelectionFactory,
            Func<PrintModel, ItemPropertiesViewModel> itemPropertiesFactory,
            Func<PrintModel, int, ItemQtyViewModel> itemQtyFactory)
        {
            PrintModel = printModel;
            _printJobFactory = printJobFactory;
            _eventAggregator = eventAggregator;
            Pages = new ObservableCollection<TorrimexWizardViewModelBase>
            {
                templateSelectionFactory(printModel),
                itemPropertiesFactory(printModel),
                itemQtyFactory(printModel, printModel.PrintQuantity)
            };
        }

        /// <summary>
        /// The model the pages fill in.
        /// </summary>
        public PrintModel PrintModel { get; }

        /// <summary>
        /// Queues the print job; tags scanned by serial number were already printed one by one.
        /// </summary>
        protected override void CompletePrintWizardAction()
        {
            if (!PrintModel.SerializedList.Any())
            {
                _eventAggregator.PublishOnCurrentThread(_printJobFactory.Create(PrintModel));
            }
            base.CompletePrintWizardAction();
        }
    }
}
