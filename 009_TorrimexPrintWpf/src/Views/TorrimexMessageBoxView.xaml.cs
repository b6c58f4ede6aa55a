using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of TorrimexMessageBoxViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class TorrimexMessageBoxView : UserControl
    {
        public TorrimexMessageBoxView()
        {
            InitializeComponent();
        }
    }
}
