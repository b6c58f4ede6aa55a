using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.AssetItemPrintWizard
{
    /// <summary>
    /// Interaction logic for ItemQtyView.xaml
    /// </summary>
    public partial class ItemQtyView : UserControl
    {
        public ItemQtyView()
        {
            // InitializeComponent builds the quantity controls declared in the XAML.
            InitializeComponent();
        }
    }
}
