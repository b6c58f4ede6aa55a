/*
 * Code-behind for the overage settings user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class OverageSettingsView : UserControl
    {
        public OverageSettingsView()
        {
            InitializeComponent();
        }
    }
}
