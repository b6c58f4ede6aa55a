using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.OrderPrintWizard
{
    /// <summary>
    /// The view of OrderPrintWizardViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class OrderPrintWizardView : UserControl
    {
        public OrderPrintWizardView()
        {
            InitializeComponent();
        }
    }
}
