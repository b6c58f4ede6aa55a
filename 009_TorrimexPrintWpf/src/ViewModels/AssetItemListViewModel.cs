/*
 * Reuses the SKU search list and double-click handling of AssetTypeListViewModel, changing only
 * the page name and which wizard opens. Its ShowWizard override sends the chosen SKU's print model
 * to the print-and-create wizard with a quantity of 1, in place of the plain SKU print wizard.
 */
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Ioc;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// Print tags from SKU and add to system: the SKU list, opening the print-and-create wizard.
    /// </summary>
    public class AssetItemListViewModel : AssetTypeListViewModel
    {
        private readonly IAssetItemPrintWizardViewModelFactory _assetItemPrintWizardFactory;

        public AssetItemListViewModel(IWindowManager windowManager, ILogService logger, ISkuRepo skuRepo,
            IAssetPrintWizardViewModelFactory assetPrintWizardFactory,
            IAssetItemPrintWizardViewModelFactory assetItemPrintWizardFactory)
            : base(windowManager, logger, skuRepo, assetPrintWizardFactory)
        {
            _assetItemPrintWizardFactory = assetItemPrintWizardFactory;
        }

        public override string PageName => "SKU Printing and Creating";

        /// <summary>
        /// Called from the base OpenPrintWizard once a SKU is chosen.
        /// </summary>
        protected override void ShowWizard(PrintModel printModel)
        {
            WindowManager.ShowDialog(_assetItemPrintWizardFactory.Create(printModel, 1));
        }
    }
}
