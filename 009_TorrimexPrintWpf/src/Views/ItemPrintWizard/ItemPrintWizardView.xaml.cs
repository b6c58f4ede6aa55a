using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.ItemPrintWizard
{
    /// <summary>
    /// The view of ItemPrintWizardViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class ItemPrintWizardView : UserControl
    {
        public ItemPrintWizardView()
        {
            InitializeComponent();
        }
    }
}
