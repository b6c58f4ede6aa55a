using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of MenuManagerViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class MenuManagerView : UserControl
    {
        public MenuManagerView()
        {
            InitializeComponent();
        }
    }
}
