/*
 * Code-behind for the import template list user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class ImportTemplateListView : UserControl
    {
        public ImportTemplateListView()
        {
            InitializeComponent();
        }

    }
}
