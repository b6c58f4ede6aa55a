/*
 * Turns scanner input into label print jobs. Each string from the barcode scanner is parsed as GS1
 * and reduced to a barcode: the GTIN when one is present, the raw text otherwise. That barcode is
 * queued as a FastTagScan while OnLabelRead fires. A background loop started by StartServiceAsync
 * drains the queue one scan at a time, looks the barcode up in the cached SKU repository, picks a
 * label template for the active printer and asks the print job factory for a job, reporting the
 * outcome through OnPrintJobGenerated or OnLabelNotFound. StartServiceAsync must run before scans
 * are accepted, and StopService detaches the scanner handlers and completes the queue so the loop
 * ends once drained.
 */
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class BarcodeToPrinterFastTaggingService : IFastTaggingService
    {
        private readonly IBarcodeScanner _barcodeScanner;
        private readonly IStateMachine<TorrimexSetting> _printSettingCollection;
        private readonly IStateMachine<PrinterSettingModel> _printerConfig;
        private readonly ICacheableRepo<string, SkuSummaryDto, SkuDetailDto> _skuRepo;
        private readonly IPrintJobFactory _printJobFactory;
        private readonly ISubStringService _substringService;
        private TorrimexSetting _torrimexPrintSetting = null;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly ILogService _logService;
        /// <summary>
        /// Set on each start and copied into every print model; FastTagAndCreate mode also lets
        /// scanned AI values overwrite the SKU's print properties.
        /// </summary>
        private PrintModelType _printModelType;
        private readonly IDefaultLabelTemplateService _defaultLabelTemplateService;
        /// <summary>
        /// Set by SetActivePrinter; when non-empty it overrides the setting's selected printer in
        /// every print model and is passed to the SKU template lookup.
        /// </summary>
        private string _activePrinterName = null;
        private string _activeTemplatePath = null;
        /// <summary>
        /// Work queue between the scanner event handlers, which add to it, and
        /// ProcessFastTagCollectionAsync, which is its only reader; a fresh instance is created on
        /// each start.
        /// </summary>
        private BlockingCollection<FastTagScan> _fastTagCollection;

        public event EventHandler<FastTagScan> OnLabelRead;
        public event EventHandler<FastTagPrintJobGeneratedEventArgs> OnPrintJobGenerated;
        public event EventHandler<FastTagScan> OnLabelNotFound;
        public event EventHandler OnConnectedDeviceFailure;

        public BarcodeToPrinterFastTaggingService(
            IBarcodeScannerFactory barcodeScannerFactory,
            IStateMachine<TorrimexSetting> printSettingCollection,
            ICacheableRepo<string, SkuSummaryDto, SkuDetailDto> skuRepo,
            IPrintJobFactory printJobFactory,
            ISubStringService substringService,
            ITemplateServiceFactory templateServiceFactory,
            ILogService logService,
            IDefaultLabelTemplateService defaultLabelTemplateService,
            IStateMachine<PrinterSettingModel> printerConfig
            )
        {
            _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            _printSettingCollection = printSettingCollection;
            _printerConfig = printerConfig;
            _skuRepo = skuRepo;
            _printJobFactory = printJobFactory;
            _substringService = substringService;
            _templateServiceFactory = templateServiceFactory;
            _logService = logService;
            _fastTagCollection = new BlockingCollection<FastTagScan>();
            _defaultLabelTemplateService = defaultLabelTemplateService;
        }

        /// <summary>
        /// The values are stored before validation, so they remain set even when ValidateTemplate
        /// throws.
        /// </summary>
        public void SetActivePrinter(string printerName, string templatePath)
        {
            _activePrinterName = printerName;
            _activeTemplatePath = templatePath;
            ValidateTemplate(_activePrinterName);
        }

        public const string DEFAULT_PRINTER_NOT_SET = "Default Printer is not set.";
        public const string DEFAULT_TEMPLATE_NOT_SET = "Default Template is not set.";
        public const string BARCODE_SCANNER_NOT_SET = "Barcode scanner is not connected and/or not configured.";
        /// <summary>
        /// Loads settings, checks the default printer, starts the scanner, then wires handlers and
        /// launches the consumer; an exception at any step stops the sequence before the queue is
        /// replaced or handlers attached.
        /// </summary>
        public async Task StartServiceAsync(PrintModelType printModelType)
        {
            _printModelType = printModelType;
            _torrimexPrintSetting = (await _printSettingCollection.GetStateCollectionAsync()).FirstOrDefault();
            var printerSettings = await _printerConfig.GetStateCollectionAsync();

            // The stored printer is only checked when the setting asks for the default printer and
            // template; with no setting, the flag off or an empty name, the check is skipped.
            var selectedPrinterName = _torrimexPrintSetting?.UseDefaultPrinterAndTemplate == true ? _torrimexPrintSetting.SelectedPrinter : null;
            if (!string.IsNullOrEmpty(selectedPrinterName))
            {
                var selectedPrinter = printerSettings?.FirstOrDefault(p => p.Name == selectedPrinterName);
                // Thrown when no printer configuration entry has exactly that Name, including when
                // no configuration is returned at all.
                if (selectedPrinter == null)
                {
                    throw new ArgumentException(DEFAULT_PRINTER_NOT_SET);
                }
            }

            // Both a false start result and any exception from StartScanner surface as the same
            // ArgumentException, so callers cannot tell them apart.
            try
            {
                var scannerStarted = await _barcodeScanner.StartScanner();
                if (!scannerStarted) throw new ArgumentException(BARCODE_SCANNER_NOT_SET);
            }
            catch (Exception e)
            {
                throw new ArgumentException(BARCODE_SCANNER_NOT_SET);
            }


            // Replacing the queue here gives the new consumer loop an open collection even after
            // StopService completed the previous one.
            _fastTagCollection = new BlockingCollection<FastTagScan>();

            // Removing before adding keeps each handler registered once, however many times the
            // service is started.
            _barcodeScanner.OnNonGs1StringReceived -= _barcodeScanner_OnNonGs1StringReceived;
            _barcodeScanner.OnNonGs1StringReceived += _barcodeScanner_OnNonGs1StringReceived;
            _barcodeScanner.OnDeviceDisconnected -= _barcodeScanner_OnDeviceDisconnected;
            _barcodeScanner.OnDeviceDisconnected += _barcodeScanner_OnDeviceDisconnected;

            // Fire-and-forget: the consumer runs on the thread pool until the collection is
            // completed and drained, and is not awaited.
            _ = Task.Run(() => ProcessFastTagCollectionAsync());
        }

        private void _barcodeScanner_OnDeviceDisconnected(object sender, string e)
        {
            // Handlers receive null as the event args; the text the scanner sent with the
            // disconnect is not forwarded.
            OnConnectedDeviceFailure?.Invoke(this, null);
        }

        /// <summary>
        /// A null or empty printer name passes unchecked; otherwise the lookup must both succeed
        /// and return a template, or ArgumentException is thrown asking the user to update
        /// settings.
        /// </summary>
        private void ValidateTemplate(string selectedPrinterName)
        {
            if (!string.IsNullOrEmpty(selectedPrinterName))
            {
                var isValid = _defaultLabelTemplateService
                  .TryGetPrinterDefaultLabelTemplate(
                      selectedPrinterName,
                      out var printerDefaultLabelTemplate,
                      out var message);


                if (!isValid)
                {
                    throw new ArgumentException($"{message}\r\nPlease update settings.");
                }

                if (printerDefaultLabelTemplate == null)
                {
                    throw new ArgumentException(DEFAULT_TEMPLATE_NOT_SET + "\r\nPlease update settings.");
                }
            }
        }

        /// <summary>
        /// Handlers are detached before CompleteAdding so no later scan reaches Add on a completed
        /// collection, which would throw InvalidOperationException.
        /// </summary>
        public void StopService()
        {
            _barcodeScanner.StopScanner();
            _barcodeScanner.OnNonGs1StringReceived -= _barcodeScanner_OnNonGs1StringReceived;
            _barcodeScanner.OnDeviceDisconnected -= _barcodeScanner_OnDeviceDisconnected;
            // Completing the collection lets the consumer finish the scans already queued and then
            // leave its loop.
            _fastTagCollection?.CompleteAdding();
        }

        /// <summary>
        /// Scans are handled strictly in arrival order, each awaited before the next is taken.
        /// </summary>
        async Task ProcessFastTagCollectionAsync()
        {
            // Consume this on a background thread.
            foreach (var label in _fastTagCollection.GetConsumingEnumerable())
            {
                try
                {
                    await QueueGtinLabelAsync(label);
                }
                catch (Exception ex)
                {
                    // A failure in one scan is logged and reported through OnLabelNotFound with a
                    // generic message; the loop then carries on with the next scan.
                    _ = _logService.LogMessage($"Error processing scanned Barcode: {label.Barcode}", ErrorLevel.Error, ex);
                    label.Message = "Error processing scanned Barcode.";
                    OnLabelNotFound?.Invoke(this, label);
                    continue;
                }
            }
        }


        /// <summary>
        /// Every path that returns normally raises exactly one of OnPrintJobGenerated or
        /// OnLabelNotFound, with any failure reason written to the scan's Message.
        /// </summary>
        async Task QueueGtinLabelAsync(FastTagScan fastTag)
        {
            _ = _logService.LogMessage($"Processing scanned Barcode: {fastTag.Barcode}", ErrorLevel.Info);

            // For GS1 scans the barcode is the GTIN value; for others it is the raw scanned text.
            var sku = await _skuRepo.CachedGetAsync(fastTag.Barcode);

            if (sku != null)
            {
                _ = _logService.LogMessage($"Found SKU for scanned Barcode: {fastTag.Barcode} - SkuNumber: {sku.SkuNumber}", ErrorLevel.Info);
                // The template lookup is given a summary holding only the id, SKU number and
                // default template fields.
                var skuSummary = new SkuSummaryDto()
                {
                    Id = sku.Id,
                    SkuNumber = sku.SkuNumber,
                    DefaultLabelTemplateId = sku.DefaultLabelTemplateId,
                    DefaultLabelTemplateName = sku.DefaultLabelTemplateName
                };

                var templateWithImage = default(TemplateWithImage);
                var isValid = _defaultLabelTemplateService.TryGetSkuDefaultLabelTemplate(skuSummary, out templateWithImage, out var message, _activePrinterName);
                // False means the lookup itself failed and its message is shown; a true result
                // with a null template is handled next.
                if (!isValid)
                {
                    _ = _logService.LogMessage($"Error retrieving label template for SKU: {sku.SkuNumber} - {message}", ErrorLevel.Error);
                    fastTag.Message = message;
                    OnLabelNotFound?.Invoke(this, fastTag);
                    return;
                }

                if (templateWithImage == null)
                {
                    _ = _logService.LogMessage($"No label template found for SKU: {sku.SkuNumber} - {message}", ErrorLevel.Error);
                    fastTag.Message = DEFAULT_TEMPLATE_NOT_SET;
                    OnLabelNotFound?.Invoke(this, fastTag);
                    return;
                }

                // The printer is the active override when set, otherwise the setting's selected
                // printer; one copy is printed per scan.
                var printModel = new PrintModel()
                {
                    Id = Guid.NewGuid(),
                    Name = sku.Name,
                    SkuSummary = sku,
                    Description = sku.TemplateName,
                    PrintProperties = _substringService.GetSubStringList(sku),
                    Printer = !string.IsNullOrEmpty(_activePrinterName) ? _activePrinterName : _torrimexPrintSetting.SelectedPrinter,
                    PrintTemplate = templateWithImage,
                    PrintQuantity = 1,
                    PrintType = _printModelType,
                };

                if (_printModelType == PrintModelType.FastTagAndCreate)
                {
                    // Only in this mode do the scanned AI values, including dates reformatted in
                    // the scan handler, overwrite the SKU's print properties.
                    printModel.PrintProperties.UpdateItemPropertiesFromBarcodeAIs(fastTag.AIs);
                }

                var printJob = _printJobFactory.Create(printModel);

                if (printJob != null)
                {
                    _ = _logService.LogMessage($"Generated print job for scanned Barcode: {fastTag.Barcode} - SkuNumber: {sku.SkuNumber} - Template: {printModel.PrintTemplate?.TemplateName}", ErrorLevel.Info);
                    var args = new FastTagPrintJobGeneratedEventArgs(printJob, fastTag, $"{message} - {printModel.PrintTemplate?.TemplateName}");
                    OnPrintJobGenerated?.Invoke(this, args);
                }
                else
                {
                    _ = _logService.LogMessage($"Failed to generate print job for scanned Barcode: {fastTag.Barcode} - SkuNumber: {sku.SkuNumber}", ErrorLevel.Error);
                    fastTag.Message = "Failed to generate print job.";
                    OnLabelNotFound?.Invoke(this, fastTag);
                }
            }
            else
            {
                fastTag.Message = "SKU not found.";
                OnLabelNotFound?.Invoke(this, fastTag);
            }
        }


        /// <summary>
        /// Runs on the scanner's callback: parses the string as GS1, normalises date AIs and hands
        /// off to the GS1 or plain path, each of which queues one scan.
        /// </summary>
        private void _barcodeScanner_OnNonGs1StringReceived(object sender, string e)
        {
            var gs1Values = Gs1.Parse(e, false);
            // The keys are copied to a list so values can be rewritten inside the loop below
            // without enumerating the dictionary while it changes.
            var gs1Keys = new List<AII>(gs1Values.Keys);

            // A string with no AIs, or with AIs but no GTIN, is queued whole as a plain barcode.
            if (gs1Keys.Count == 0 || !gs1Keys.Any(x => x.AI == Gs1AICode.GTIN))
            {
                HandleNonGs1BarcodeScan(e);
                return;
            }

            foreach (var gs1Key in gs1Keys)
            {
                if (gs1Key.AI == Gs1AICode.ProductionDate_YYMMDD || gs1Key.AI == Gs1AICode.PackingDate_YYMMDD || gs1Key.AI == Gs1AICode.ExpiryDate_YYMMDD)
                {
                    try
                    {
                        // The '/' in a custom .NET date format is the current culture's date
                        // separator, so the text follows the machine's culture; if conversion
                        // throws, the raw AI value is kept.
                        gs1Values[gs1Key] = Gs1.AI.ToDateTime(gs1Values[gs1Key]).ToString("yyyy/MM/dd");
                    }
                    catch (Exception ex)
                    {
                        gs1Values[gs1Key] = gs1Values[gs1Key];
                    }
                }
            }
            HandleGs1BarcodeScan(gs1Values);
        }


        void HandleNonGs1BarcodeScan(string barcode)
        {
            var fastTagScan = new FastTagScan(barcode);
            // The scan is queued before OnLabelRead fires, so the consumer may already be
            // processing it when read handlers run.
            _fastTagCollection.Add(fastTagScan);
            OnLabelRead?.Invoke(this, fastTagScan);
        }

        private void HandleGs1BarcodeScan(Dictionary<AII, string> gs1Values)
        {
            // The caller has already checked that a GTIN entry exists, so its value becomes the
            // scan's barcode while the full AI dictionary travels with the scan.
            var gtin = gs1Values.Where(x => x.Key.AI == Gs1AICode.GTIN).FirstOrDefault();
            var gs1Label = new FastTagScan(gtin.Value, gs1Values);
            _fastTagCollection.Add(gs1Label);
            OnLabelRead?.Invoke(this, gs1Label);
        }
    }
}
