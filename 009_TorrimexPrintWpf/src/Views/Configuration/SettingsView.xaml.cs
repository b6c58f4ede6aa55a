using System.Windows;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : Window
    {
        public SettingsView()
        {
            // InitializeComponent loads the window's XAML, including its content and resources.
            InitializeComponent();
        }
    }
}
