using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of OrderDetailViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class OrderDetailView : UserControl
    {
        public OrderDetailView()
        {
            InitializeComponent();
        }
    }
}
