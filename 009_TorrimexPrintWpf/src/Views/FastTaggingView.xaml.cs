using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of FastTaggingViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class FastTaggingView : UserControl
    {
        public FastTaggingView()
        {
            InitializeComponent();
        }
    }
}
