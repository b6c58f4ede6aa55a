/*
 * Code-behind for the query definition user control, whose content and bindings come from its
 * XAML; the constructor only loads that markup.
 */
using System.Windows.Controls;


namespace Torrimex.Print.Wpf.Views.Configuration
{
    /// <summary>
    /// Interaction logic for QueryDefinitionView.xaml
    /// </summary>
    public partial class QueryDefinitionView : UserControl
    {
        public QueryDefinitionView()
        {
            InitializeComponent();
        }
    }
}
