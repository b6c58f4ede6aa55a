/*
 * Code-behind for the printer template selection window; the constructor only loads its XAML.
 */
using System.Windows;

namespace Torrimex.Print.Wpf.Views.Configuration
{
    public partial class PrinterTemplateSelectionView : Window
    {
        public PrinterTemplateSelectionView()
        {
            InitializeComponent();
        }
    }
}
