using Torrimex.Print.Wpf.ViewModels.OrderBatchPrintAndCreateWizard;

namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Published when the batch print-and-create wizard is confirmed; carries its print list.
    /// </summary>
    public class OrderBatchPrintAndCreateConfirmationMessage
    {
        public OrderBatchPrintAndCreateConfirmationMessage(OrderBatchPrintAndCreateWizardListViewModel printListViewModel)
        {
            PrintListViewModel = printListViewModel;
        }

        /// <summary>
        /// The wizard's list of order lines to print and create.
        /// </summary>
        public OrderBatchPrintAndCreateWizardListViewModel PrintListViewModel { get; }
    }
}
