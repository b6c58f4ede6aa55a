/*
 * Code-behind for the template selection user control, which loads its XAML and keeps the selected
 * list entry visible.
 */
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.AssetPrintWizard
{
    /// <summary>
    /// Interaction logic for TemplateSelectionView.xaml
    /// </summary>
    public partial class TemplateSelectionView : UserControl
    {
        public TemplateSelectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When the selection changes, this scrolls the list so the chosen item is visible; any
        /// exception raised there is swallowed.
        /// </summary>
        private void TemplateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var listBox = (ListBox)sender;
                // A cleared selection leaves SelectedItem null, so scrolling is skipped.
                if (listBox.SelectedItem != null)
                    listBox.ScrollIntoView(listBox.SelectedItem);
            }
            catch { }
        }
    }
}
