/*
 * WPF user control whose only code-behind loads its XAML-declared layout.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class CustomFormatBuilderView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first, or the XAML-declared children never exist.
        /// </summary>
        public CustomFormatBuilderView() { InitializeComponent(); }
    }
}
