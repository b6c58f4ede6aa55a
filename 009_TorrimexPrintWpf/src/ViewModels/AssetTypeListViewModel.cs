/*
 * Queries the SKU repository through a query builder, filtering by name when FilterString is set,
 * and shows the results in SkuList; the query runs again each time the page is activated. A
 * double-click runs OpenPrintWizard, which turns the current SKU into a new PrintModel and hands
 * it to the virtual ShowWizard, the step a subclass replaces to open a different wizard.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Ioc;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.WpfHelpers;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// Print tags from SKU: finds SKUs by name and, on double-click, opens the SKU print wizard for
    /// the chosen one.
    /// </summary>
    public class AssetTypeListViewModel : TorrimexViewModelBase
    {
        private readonly ISkuRepo _skuRepo;
        private readonly IAssetPrintWizardViewModelFactory _assetPrintWizardFactory;
        private string _filterString;
        private ObservableCollection<SkuSummaryDto> _skuList = new ObservableCollection<SkuSummaryDto>();
        private SkuSummaryDto _currentSku;
        private ICommand _dblClickCommand;

        public AssetTypeListViewModel(IWindowManager windowManager, ILogService logger, ISkuRepo skuRepo,
            IAssetPrintWizardViewModelFactory assetPrintWizardFactory) : base(windowManager, logger)
        {
            _skuRepo = skuRepo;
            _assetPrintWizardFactory = assetPrintWizardFactory;
        }

        public override string PageName => "SKU Printing";

        public string FilterString
        {
            get => _filterString;
            set
            {
                _filterString = value;
                NotifyOfPropertyChange(nameof(FilterString));
            }
        }

        public ObservableCollection<SkuSummaryDto> SkuList
        {
            get => _skuList;
            set
            {
                _skuList = value;
                NotifyOfPropertyChange(nameof(SkuList));
            }
        }

        public SkuSummaryDto CurrentSku
        {
            get => _currentSku;
            set
            {
                _currentSku = value;
                NotifyOfPropertyChange(nameof(CurrentSku));
            }
        }

        /// <summary>
        /// The command is created on first read and then reused, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand DblClickCommand => _dblClickCommand ?? (_dblClickCommand = new RelayCommand(_ => OpenPrintWizard()));

        protected override void OnActivate()
        {
            base.OnActivate();
            // Reloading on every activation refreshes the list with the current filter text.
            Filter();
        }

        /// <summary>
        /// Lists the SKUs whose name holds the filter text (all SKUs without one).
        /// </summary>
        public async void Filter()
        {
            try
            {
                // The wait cursor is restored when the block ends, also when the query throws.
                using (new WaitCursor())
                {
                    // Both the SKU name and the filter are lowercased, so matching ignores case: a
                    // filter of "Pump" finds "Water pump 2". An empty or null filter takes every
                    // SKU.
                    var query = string.IsNullOrEmpty(FilterString)
                        ? QueryBuilder<SkuSummaryDto>.NewQuery().TakeAll()
                        : QueryBuilder<SkuSummaryDto>.NewQuery(s => s.Name.ToLower(), FilterString.ToLower(), ComparisonOperator.Contains).TakeAll();
                    // The list is replaced as a whole rather than updated in place, so the setter
                    // raises the change notice.
                    SkuList = (await _skuRepo.QuerySkus(query.Build())).ToObservableCollection();
                    if (SkuList.Count == 0)
                    {
                        CreateToastNotification(ToastType.Information, "No Results", "No SKUs found.");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogMessage("Error loading SKUs", ErrorLevel.Error, e);
                CreateToastNotification(ToastType.Error, "Error", "Unable to load SKUs");
            }
        }

        /// <summary>
        /// Opens the print wizard for the chosen SKU; nothing happens without one.
        /// </summary>
        public void OpenPrintWizard()
        {
            if (CurrentSku == null)
            {
                return;
            }
            // Each opening builds a fresh print model holding the SKU together with its name and
            // description.
            var printModel = new PrintModel { SkuSummary = CurrentSku, Name = CurrentSku.Name, Description = CurrentSku.Description };
            ShowWizard(printModel);
        }

        /// <summary>
        /// Shows the SKU print wizard for the model.
        /// </summary>
        protected virtual void ShowWizard(PrintModel printModel)
        {
            // ShowDialog is modal and returns when the wizard closes.
            WindowManager.ShowDialog(_assetPrintWizardFactory.Create(printModel));
        }
    }
}
