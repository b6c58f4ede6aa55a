using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of OrderItemListViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class OrderItemListView : UserControl
    {
        public OrderItemListView()
        {
            InitializeComponent();
        }
    }
}
