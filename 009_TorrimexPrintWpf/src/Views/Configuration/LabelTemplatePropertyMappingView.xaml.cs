/*
 * Code-behind for the label template property mapping user control; the constructor only loads its
 * XAML.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class LabelTemplatePropertyMappingView : UserControl
    {
        public LabelTemplatePropertyMappingView()
        {
            InitializeComponent();
        }
    }
}
