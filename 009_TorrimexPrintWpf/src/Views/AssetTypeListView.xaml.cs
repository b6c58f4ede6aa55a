using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of AssetTypeListViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class AssetTypeListView : UserControl
    {
        public AssetTypeListView()
        {
            InitializeComponent();
        }
    }
}
