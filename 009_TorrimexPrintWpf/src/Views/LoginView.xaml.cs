using System.Windows;
using Torrimex.Print.Wpf.ViewModels;

namespace Torrimex.Print.Wpf.Views
{
    /// <summary>
    /// The sign-in window. A PasswordBox cannot be bound, so its text is copied to the view
    /// model's Password as it is typed.
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is LoginViewModel viewModel)
            {
                viewModel.Password = PasswordBox.Password;
            }
        }
    }
}
