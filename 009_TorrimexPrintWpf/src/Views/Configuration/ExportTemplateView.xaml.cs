/*
 * Code-behind for the export template user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class ExportTemplateView : UserControl
    {
        public ExportTemplateView()
        {
            InitializeComponent();
        }
    }
}
