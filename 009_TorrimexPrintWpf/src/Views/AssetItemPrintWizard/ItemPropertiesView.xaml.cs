/*
 * Code-behind for the item properties user control; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.AssetItemPrintWizard
{
    /// <summary>
    /// Interaction logic for ItemPropertiesView.xaml
    /// </summary>
    public partial class ItemPropertiesView : UserControl
    {
        public ItemPropertiesView()
        {
            InitializeComponent();
        }
    }
}
