using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of ReconnectViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class ReconnectView : UserControl
    {
        public ReconnectView()
        {
            InitializeComponent();
        }
    }
}
