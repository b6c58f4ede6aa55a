using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.OrderBatchPrintAndCreateWizard
{
    /// <summary>
    /// The view of OrderBatchPrintAndCreateWizardListViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class OrderBatchPrintAndCreateWizardListView : UserControl
    {
        public OrderBatchPrintAndCreateWizardListView()
        {
            InitializeComponent();
        }
    }
}
