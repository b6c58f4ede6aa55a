using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of SelectDialogViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class SelectDialogView : UserControl
    {
        public SelectDialogView()
        {
            InitializeComponent();
        }
    }
}
