using System.Windows;

namespace Torrimex.Print.Wpf
{
    /// <summary>
    /// The application; its resources create the bootstrapper, which shows the login window.
    /// </summary>
    public partial class App : Application
    {
    }
}
