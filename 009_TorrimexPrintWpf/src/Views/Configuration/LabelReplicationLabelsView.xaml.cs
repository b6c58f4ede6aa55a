using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    /// <summary>
    /// The view of LabelReplicationLabelsViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class LabelReplicationLabelsView : UserControl
    {
        public LabelReplicationLabelsView()
        {
            InitializeComponent();
        }
    }
}
