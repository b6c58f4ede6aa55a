using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.AssetPrintWizard
{
    /// <summary>
    /// The view of AssetPrintWizardViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class AssetPrintWizardView : UserControl
    {
        public AssetPrintWizardView()
        {
            InitializeComponent();
        }
    }
}
