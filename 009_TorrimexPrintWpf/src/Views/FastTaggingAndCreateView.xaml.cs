/*
 * Builds a WPF user control from its XAML and gives it keyboard focus once it has loaded.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views
{
    public partial class FastTaggingAndCreateView : UserControl
    {
        public FastTaggingAndCreateView()
        {
            InitializeComponent();

            // Focus is deferred to Loaded because, during the constructor, the control is not yet
            // in a visual tree to receive it.
            Loaded += (_, __) =>
            {
                Keyboard.Focus(this);
            };
        }
    }
}
