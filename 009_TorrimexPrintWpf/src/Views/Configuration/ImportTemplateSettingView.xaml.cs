/*
 * Code-behind for the import template setting user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class ImportTemplateSettingView : UserControl
    {
        public ImportTemplateSettingView()
        {
            InitializeComponent();
        }

    }
}
