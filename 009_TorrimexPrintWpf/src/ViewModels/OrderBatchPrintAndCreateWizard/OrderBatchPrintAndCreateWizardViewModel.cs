/*
 * A Caliburn.Micro print wizard whose only page is the order batch list view model. Activation
 * builds the page collection and selects its first page. Completion runs the base action, then
 * publishes a confirmation message carrying that list view model.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using IStateMachine = Torrimex.Printer.State.Contract.IStateMachine<Torrimex.Print.PrinterApi.Model.TorrimexSetting>;
namespace Torrimex.Print.Wpf.ViewModels.OrderBatchPrintAndCreateWizard
{
    public class OrderBatchPrintAndCreateWizardViewModel : AbstractPrintWizardViewModelBase
    {
        private readonly IStateMachine _torrimexState;
        private readonly IEventAggregator _eventAggregator;
        private readonly OrderBatchPrintAndCreateWizardListViewModel _printListViewModel;

        public OrderBatchPrintAndCreateWizardViewModel(IStateMachine torrimexConfig,
            IEventAggregator eventAggregator, OrderBatchPrintAndCreateWizardListViewModel orderPrintListVm)
        {
            _torrimexState = torrimexConfig;
            _eventAggregator = eventAggregator;
            _printListViewModel = orderPrintListVm;

            // The null and empty check lets this line run when no pages exist yet.
            if (Pages != null && Pages.Any()) CurrentPage = Pages[0];
        }

        protected override async void OnActivate()
        {
            List<TorrimexWizardViewModelBase> viewModels = new List<TorrimexWizardViewModelBase>
            {
                _printListViewModel
            };

            // Pages is rebuilt on every activation, so CurrentPage returns to the list page each
            // time.
            Pages = viewModels.ToObservableCollection();
            if (Pages != null && Pages.Any()) CurrentPage = Pages[0];
        }

        protected override void CompletePrintWizardAction()
        {
            base.CompletePrintWizardAction();
            // Subscribers receive the list view model itself and read its state.
            _eventAggregator.PublishOnCurrentThread(
                new OrderBatchPrintAndCreateConfirmationMessage(_printListViewModel));
        }
    }
}
