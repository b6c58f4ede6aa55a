using System.Windows.Controls;

namespace Torrimex.Print.Wpf.Views.AssetItemPrintWizard
{
    /// <summary>
    /// The view of AssetItemPrintWizardViewModel; Caliburn binds its named elements by convention.
    /// </summary>
    public partial class AssetItemPrintWizardView : UserControl
    {
        public AssetItemPrintWizardView()
        {
            InitializeComponent();
        }
    }
}
