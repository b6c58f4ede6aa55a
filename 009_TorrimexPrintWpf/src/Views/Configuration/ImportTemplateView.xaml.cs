/*
 * Code-behind for the import template user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class ImportTemplateView : UserControl
    {
        public ImportTemplateView()
        {
            InitializeComponent();
        }
    }
}
