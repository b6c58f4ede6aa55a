using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.OrderBatchPrintAndCreateWizard
{
    /// <summary>
    /// The view of OrderBatchPrintAndCreateWizardViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class OrderBatchPrintAndCreateWizardView : UserControl
    {
        public OrderBatchPrintAndCreateWizardView()
        {
            InitializeComponent();
        }
    }
}
