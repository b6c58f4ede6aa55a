/*
 * Lets the user review and edit the extended properties of a print job's SKU, for either the outer
 * SKU or its inner SKU, and writes the result into the shared PrintModel. On activation it fetches
 * the SKU once and builds the property list for the current mode. That list is the SKU's
 * substrings merged with the model's existing print properties and, when a template is set, with
 * the template's substrings. It then shows the visible, and optionally used-only, subset and
 * starts the barcode scanner. Switching UseInnerSku loads the inner list on a background task, and
 * inner MONEY and INTEGER values are derived by dividing outer values by InnerPrintQuantity.
 * IsValid copies the edits back into the full list and fills the print model.
 */
using Autofac.Features.OwnedInstances;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Torrimex.Printer.State.Contract;
using Polly;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Messaging.Registration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;

namespace Torrimex.Print.Wpf.ViewModels.AssetItemPrintWizard
{
    public class ItemPropertiesViewModel : TorrimexBarcodePropertiesWizardViewModelBase
    {
        /// <summary>
        /// Not readonly because the BarcodeSettingsChangedMessage handler replaces it with a new
        /// scanner from the factory.
        /// </summary>
        private IBarcodeScanner _barcodeScanner;
        private readonly IEventAggregator _eventAggregator;
        private PrintModel _printModel;
        private readonly ISkuRepo _skuDetailRepo;
        private readonly ISubStringService _subStringService;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly IStateMachine<TorrimexSetting> _torrimexConfig;
        //=======Properties========//
        private int _printQuantity;

        /// <summary>
        /// The setter always recalculates TotalPrintQuantity and the derived inner values, even
        /// when the value is unchanged; for example PrintQuantity 3 with InnerPrintQuantity 12
        /// gives TotalPrintQuantity 36.
        /// </summary>
        public int PrintQuantity
        {
            get => _printQuantity;
            set
            {
                _printQuantity = value;
                NotifyOfPropertyChange(nameof(PrintQuantity));
                UpdateCalculatedInnerExtendedPropertyValues();
            }
        }

        /// <summary>
        /// The full lists hold every merged property, hidden ones included, while the view lists
        /// hold only the displayed subset; IsValid copies view edits back into the full lists by
        /// EpId.
        /// </summary>
        private IList<SubstringPropertyModel> _extendedPropertiesFullList;
        private int _innerprintQuantity;
        private IList<SubstringPropertyModel> _innerExtendedPropertiesFullList;
        private string _propertyWedge;
        private bool _useInnerSku;
        private SkuDetailDto _skuDetail;

        /// <summary>
        /// Number of inner units per outer unit. It is the divisor in CalculatePropValue, so a
        /// value of zero leaves the derived inner values at "0".
        /// </summary>
        public int InnerPrintQuantity
        {
            get => _innerprintQuantity;
            set
            {
                if (_innerprintQuantity != value)
                {
                    _innerprintQuantity = value;
                    NotifyOfPropertyChange(nameof(InnerPrintQuantity));
                    UpdateCalculatedInnerExtendedPropertyValues();
                }
            }
        }

        /// <summary>
        /// Set only by UpdateCalculatedInnerExtendedPropertyValues; in inner mode IsValid writes it
        /// to the print model as the quantity to print.
        /// </summary>
        public int TotalPrintQuantity { get; set; }

        public string PropertyWedge
        {
            get => _propertyWedge;
            set
            {
                _propertyWedge = value;
                NotifyOfPropertyChange(nameof(PropertyWedge));
            }
        }

        public XmlLanguage ApplicationLanguage { get; set; }

        //=============Default Ctor============//
        public ItemPropertiesViewModel(IWindowManager windowManager,
            ILogService logger,
            IBarcodeScannerFactory barcodeScannerFactory,
            IEventAggregator eventAggregator,
            PrintModel printModel,
            ISkuRepo skuDetailRepo,
            ISubStringService subStringService,
            ITemplateServiceFactory templateServiceFactory, IStateMachine<TorrimexSetting> torrimexConfig)
            : base(windowManager, logger)
        {
            // The language is fixed here rather than taken from the system culture.
            ApplicationLanguage = XmlLanguage.GetLanguage("en-AU");
            _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            _eventAggregator = eventAggregator;
            _printModel = printModel;
            _skuDetailRepo = skuDetailRepo;
            _subStringService = subStringService;
            _templateServiceFactory = templateServiceFactory;
            _torrimexConfig = torrimexConfig;
            // The replacement scanner is neither started nor hooked up here, so it only delivers
            // reads after the next OnActivate starts it and attaches the handler.
            this.Register<BarcodeSettingsChangedMessage>(m =>
            {
                _barcodeScanner.StopScanner();
                _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
                _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            });
        }

        ///=============Methods============//
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Seeding from the print model also runs the PrintQuantity setter's total and
            // inner-value recalculation.
            PrintQuantity = _printModel.PrintQuantity;
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            // The parent's IsLoading flag brackets the load and the scanner start; the finally
            // block clears it even if either throws.
            if (Parent != null)
                ((IAbstractPrintWizardViewModelBase)Parent).IsLoading = true;

            try
            {
                // Properties are loaded only on the first activation; later activations keep the
                // existing view list and any edits made to it.
                if (ExtendedPropertiesViewList == null)
                {
                    await LoadAssetExtendedProperties();
                }

                try
                {
                    // The handler is attached only when StartScanner returns true; removing it
                    // before adding it keeps repeated activations from subscribing twice.
                    if (await _barcodeScanner.StartScanner())
                    {
                        _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
                        _barcodeScanner.OnGs1ValuesReceived += _barcodeScanner_OnBarcodeRead;
                    }
                }
                catch (Exception e)
                {

                    // A scanner failure only raises an error toast, and the page stays usable for
                    // manual entry.
                    _eventAggregator.PublishOnCurrentThread(new ToastMessage()
                    {
                        Type = ToastType.Error,
                        Title = "Barcode Error",
                        Description = e.Message
                    });
                }
            }
            finally
            {
                if (Parent != null)
                    ((IAbstractPrintWizardViewModelBase)Parent).IsLoading = false;
            }
        }

        private void _barcodeScanner_OnBarcodeRead(object sender, Dictionary<AII, string> scannedAis)
        {
            // Forwards the scanned application-identifier values to
            // UpdateItemPropertiesFromBarcode.
            UpdateItemPropertiesFromBarcode(scannedAis);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Stopping the scanner and detaching the handler keeps scans from reaching this page
            // while it is inactive.
            _eventAggregator.Unsubscribe(this);
            _barcodeScanner.StopScanner();
            _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
        }

        public override string PageName => "Custom Properties";

        /// <summary>
        /// Apart from checking required fields, this writes the chosen SKU's name, quantity and
        /// properties into the shared print model. The model is updated even when validation fails,
        /// unless the SKU or the chosen inner property list has not loaded.
        /// </summary>
        internal override bool IsValid()
        {
            var bIsValid = false;
            if (_skuDetail == null)
            {
                return false;
            }
            if (!UseInnerSku)
            {
                if (ExtendedPropertiesViewList == null)
                {
                    return false;
                }
                // Only required properties must be non-empty; a list with no required entries
                // passes because All over an empty sequence is true.
                bIsValid = ExtendedPropertiesViewList?
                           .Where(p => p.IsRequired)
                           .All(z => !string.IsNullOrEmpty(z.Value)) ?? true;

                _printModel.UseInnerSku = UseInnerSku;
                // _skuDetail is loaded in OnActivate. When that load has not succeeded,
                // validation returns false above.
                _printModel.SkuSummary = _skuDetail.AsSkuSummary();
                _printModel.Name = _skuDetail.Name;
                _printModel.Description = _skuDetail.TemplateName;
                _printModel.PrintQuantity = PrintQuantity;

                //Copy the edits into the full list
                foreach (var vProp in ExtendedPropertiesViewList)
                {
                    // View entries are matched to the full list by EpId; entries with no match are
                    // skipped.
                    var prop = _extendedPropertiesFullList.FirstOrDefault(p => p.EpId == vProp.EpId);
                    if (prop != null) { prop.Value = vProp.Value; }
                }

                // The full list, not the filtered view list, goes to the print model, so hidden
                // and unused properties still reach the template step.
                _printModel.PrintProperties = _printModel.PrintTemplate != null
                    ? _templateServiceFactory.Resolve(_printModel.PrintTemplate.TemplateType).CombineWithTemplateSubstrings(_extendedPropertiesFullList, _printModel.PrintTemplate.TemplatePath)
                    : _extendedPropertiesFullList;
            }
            else
            {
                if (InnerExtendedPropertiesViewList == null)
                {
                    return false;
                }
                bIsValid = InnerExtendedPropertiesViewList?
                           .Where(p => p.IsRequired)
                           .All(z => !string.IsNullOrEmpty(z.Value)) ?? true;

                _printModel.UseInnerSku = UseInnerSku;
                _printModel.SkuSummary = _skuDetail.AsSkuSummary();
                _printModel.Name = _skuDetail.InnerSku.Name;
                _printModel.Description = _skuDetail.InnerSku.TemplateName;
                // Inner mode prints the total inner count, for example 3 outer units with 12 inner
                // units each gives 36.
                _printModel.PrintQuantity = TotalPrintQuantity;

                //Copy the edits into the full list
                foreach (var vProp in InnerExtendedPropertiesViewList)
                {
                    var prop = _innerExtendedPropertiesFullList.FirstOrDefault(p => p.EpId == vProp.EpId);
                    if (prop != null) { prop.Value = vProp.Value; }
                }

                _printModel.PrintProperties = _printModel.PrintProperties = _printModel.PrintTemplate != null
                    ? _templateServiceFactory.Resolve(_printModel.PrintTemplate.TemplateType).CombineWithTemplateSubstrings(_innerExtendedPropertiesFullList, _printModel.PrintTemplate.TemplatePath)
                    : _innerExtendedPropertiesFullList;
            }

            return bIsValid;
        }

        /// <summary>
        /// Reads the print model's SkuSummary directly.
        /// </summary>
        public Guid Id => _printModel.SkuSummary.Id;

        public string Name => _printModel.Name;

        public string Description => _printModel.Description;

        /// <summary>
        /// Stays false until the SKU has loaded; LoadAssetExtendedProperties raises its change
        /// notification afterwards.
        /// </summary>
        public bool HasInnerSku => _skuDetail?.InnerSku != null;
        public bool DontUseInnerSku => !UseInnerSku;

        public bool UseInnerSku
        {
            get => _useInnerSku;
            set
            {
                if (_useInnerSku != value)
                {
                    _useInnerSku = value;
                    NotifyOfPropertyChange(nameof(UseInnerSku));
                    NotifyOfPropertyChange(() => DontUseInnerSku);

                    // The load starts on a separate task and is not awaited, so the setter returns
                    // at once; inside, the load does nothing if the list for the new mode already
                    // exists.
                    _ = Task.Factory.StartNew(async () =>
                    {
                        if (Parent != null) ((IAbstractPrintWizardViewModelBase)Parent).IsLoading = true;
                        try
                        {
                            await LoadAssetExtendedProperties();
                        }
                        finally
                        {
                            if (Parent != null) ((IAbstractPrintWizardViewModelBase)Parent).IsLoading = false;
                        }
                    });
                }
            }
        }

        private async Task LoadAssetExtendedProperties()
        {
            try
            {
                // The SKU is fetched at most once per view model and reused for both outer and
                // inner modes.
                if (_skuDetail == null)
                {
                    _skuDetail = await _skuDetailRepo.GetSku(_printModel.SkuSummary.Id);
                }

                // Only the list for the current mode is built, and only when it does not exist
                // yet, so switching modes back and forth keeps earlier edits.
                if ((!UseInnerSku && ExtendedPropertiesViewList == null) || (UseInnerSku && InnerExtendedPropertiesViewList == null))
                {
                    IList<SubstringPropertyModel> SubStringMergedPropertyList;
                    // Without a template the combine, validate and used-only filter steps are all
                    // skipped.
                    var templateSrv = _printModel.PrintTemplate != null ? _templateServiceFactory.Resolve(_printModel.PrintTemplate.TemplateType) : null;
                    if (!UseInnerSku)
                    {
                        SubStringMergedPropertyList = _subStringService.GetSubStringList(_skuDetail);
                        // Each SKU list goes through the same steps: it is built from the SKU,
                        // merged with any properties already on the print model, then combined
                        // with the template's substrings when a template is set.
                        SubStringMergedPropertyList = _subStringService.MergeSubStringList(SubStringMergedPropertyList, _printModel.PrintProperties);
                        if (templateSrv != null)
                            SubStringMergedPropertyList = templateSrv.CombineWithTemplateSubstrings(SubStringMergedPropertyList, _printModel.PrintTemplate.TemplatePath);
                        _extendedPropertiesFullList = SubStringMergedPropertyList;
                    }
                    else
                    {
                        SubStringMergedPropertyList = _subStringService.GetSubStringList(_skuDetail.InnerSku);
                        SubStringMergedPropertyList = _subStringService.MergeSubStringList(SubStringMergedPropertyList, _printModel.PrintProperties);
                        if (templateSrv != null)
                            SubStringMergedPropertyList = templateSrv.CombineWithTemplateSubstrings(SubStringMergedPropertyList, _printModel.PrintTemplate.TemplatePath);
                        _innerExtendedPropertiesFullList = SubStringMergedPropertyList;

                        //Only update if it's not already been initialised or changed via the barcode
                        if (InnerPrintQuantity == 0)
                        {
                            // A SKU with no InnerQuantity falls back to the outer PrintQuantity.
                            InnerPrintQuantity = _skuDetail.InnerQuantity ?? PrintQuantity;
                        }
                    }

                    // ValidateUsedSubStringInTemplate runs before the IsUsed filter, and that
                    // filter applies only when a template is set and the IsShowUsedPropertyOnly
                    // setting returns true.
                    var updatedList = _subStringService.GetVisibleSubStringList(SubStringMergedPropertyList);
                    if (templateSrv != null)
                        templateSrv.ValidateUsedSubStringInTemplate(_printModel.PrintTemplate.TemplatePath, updatedList);
                    if (templateSrv != null && await _torrimexConfig.IsShowUsedPropertyOnly())
                    {
                        updatedList = updatedList.Where(x => x.IsUsed).ToList();
                    }

                    if (!UseInnerSku)
                    {
                        ExtendedPropertiesViewList = updatedList.ToTrulyObservableCollection();
                        // Only the outer list is watched, so editing an outer value recalculates
                        // the inner derived values, but edits to the inner list trigger no
                        // recalculation.
                        ExtendedPropertiesViewList.ItemPropertyChanged += On_ItemPropertyChanged;
                    }
                    else
                    {
                        InnerExtendedPropertiesViewList = updatedList.ToTrulyObservableCollection();
                        // The new inner list first copies outer values across by Name, and the
                        // following recalculation then overwrites the MONEY and INTEGER ones with
                        // divided values.
                        InitialiseInnerExtendedPropeties();
                        UpdateCalculatedInnerExtendedPropertyValues();
                    }
                }

                NotifyOfPropertyChange(() => HasInnerSku);
            }
            catch (Exception ex)
            {
                // Any failure, including the SKU fetch, is reported as a ServerDown error; the
                // view lists stay null, so IsValid returns false.
                _eventAggregator.PublishOnCurrentThread(new PrintAppErrorMessage(PrintAppErrorType.ServerDown));
            }
        }

        /// <summary>
        /// Copies outer values into inner properties of the same Name; inner properties with no
        /// outer counterpart keep their own values.
        /// </summary>
        private void InitialiseInnerExtendedPropeties()
        {
            if (ExtendedPropertiesViewList != null && InnerExtendedPropertiesViewList != null)
            {
                foreach (var oProp in ExtendedPropertiesViewList)
                {
                    var prop = InnerExtendedPropertiesViewList.FirstOrDefault(p => p.Name == oProp.Name);
                    if (prop != null)
                    {
                        prop.Value = oProp.Value;
                    }
                }
            }
        }

        private void On_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateCalculatedInnerExtendedPropertyValues();
        }

        /// <summary>
        /// Only properties of these data types get derived inner values; all others keep whatever
        /// was copied across.
        /// </summary>
        private List<TemplateDataTypes> _dataTypesToCalculate = new List<TemplateDataTypes> { TemplateDataTypes.MONEY, TemplateDataTypes.INTEGER };
        private void UpdateCalculatedInnerExtendedPropertyValues()
        {
            // The total is refreshed on every call, even before either property list exists.
            TotalPrintQuantity = InnerPrintQuantity * PrintQuantity;
            NotifyOfPropertyChange(() => TotalPrintQuantity);

            if (ExtendedPropertiesViewList != null && InnerExtendedPropertiesViewList != null)
            {
                foreach (var oProp in ExtendedPropertiesViewList)
                {
                    // Properties with no data type, or a type outside the calculated set, are left
                    // untouched.
                    if (!oProp.DataType.HasValue) { continue; }
                    if (!_dataTypesToCalculate.Contains(oProp.DataType.Value)) { continue; }

                    var prop = InnerExtendedPropertiesViewList.FirstOrDefault(p => p.Name == oProp.Name);
                    if (prop != null)
                    {
                        prop.Value = CalculatePropValue(oProp);
                    }
                }
            }
        }

        /// <summary>
        /// Worked examples with InnerPrintQuantity 12: INTEGER "25" gives 25 / 12 = "2" by integer
        /// division, and MONEY "10" gives 10 / 12 formatted as "0.8333"; parsing uses the current
        /// culture.
        /// </summary>
        private string CalculatePropValue(SubstringPropertyModel prop)
        {
            // When the value cannot be parsed, or there are no inner units, the result is "0".
            var val = "0";
            if (InnerPrintQuantity == 0)
            {
                return val;
            }

            // The caller passes only properties whose DataType has a value in the calculated set,
            // so reading Value here is covered by that filter.
            switch (prop.DataType.Value)
            {
                case TemplateDataTypes.INTEGER:
                    if (int.TryParse(prop.Value, out var intVal))
                    {
                        val = (intVal / InnerPrintQuantity).ToString();
                    }
                    break;
                case TemplateDataTypes.MONEY:
                    if (decimal.TryParse(prop.Value, out var decVal))
                    {
                        val = (decVal / InnerPrintQuantity).ToString("0.0000");
                    }
                    break;
            }

            return val;
        }
    }
}
