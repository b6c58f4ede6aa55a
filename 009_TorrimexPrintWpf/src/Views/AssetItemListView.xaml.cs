using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of AssetItemListViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class AssetItemListView : UserControl
    {
        public AssetItemListView()
        {
            InitializeComponent();
        }
    }
}
