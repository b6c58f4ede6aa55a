using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    /// <summary>
    /// The view of ExportTemplateListViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class ExportTemplateListView : UserControl
    {
        public ExportTemplateListView()
        {
            InitializeComponent();
        }
    }
}
