using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of PrintFromFileViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class PrintFromFileView : UserControl
    {
        public PrintFromFileView()
        {
            InitializeComponent();
        }
    }
}
