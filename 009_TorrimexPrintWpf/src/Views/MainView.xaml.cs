using System.Windows;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The view of MainViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
