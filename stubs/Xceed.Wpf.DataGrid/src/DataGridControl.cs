// Stand-in for Xceed.Wpf.DataGrid, which is not served: only what Torrimex Print calls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid")]

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// The Xceed grid as WPF's own DataGrid: rows from ItemsSource, columns, SelectedItem and
    /// MouseDoubleClick, styled by the DataGrid theme.
    /// </summary>
    public class DataGridControl : System.Windows.Controls.DataGrid
    {
    }
}
