/*
 * Code-behind for the label replication user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class LabelReplicationView : UserControl
    {
        public LabelReplicationView()
        {
            InitializeComponent();
        }
    }
}
