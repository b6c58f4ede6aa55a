/*
 * Works out which label template to print with by trying a chain of sources in order. The chain
 * runs from an order's cloud template, to a SKU's cloud template, to a named printer's own
 * template file, and finally to the application default printer or template. When a source has
 * nothing set, each TryGet method passes the request to the next method in the chain. When a
 * source is set but its file is missing or not downloaded, the method returns false with a message
 * and does not fall through. Cloud templates are found by id in a local SQLite cache and loaded
 * from a local folder through the template factory. Settings and the printer list are read again
 * from their state machines on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Services;
using System.IO;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class DefaultLabelTemplateService : IDefaultLabelTemplateService
    {
        private readonly IStateMachine<TorrimexSetting> _torrimexState;
        private readonly ILocalConfigService _localConfigService;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly ISkuRepo _skuRepo;
        private readonly ICacheableRepo<string, SkuSummaryDto, SkuDetailDto> _cachedSkuRepo;
        private readonly IStateMachine<PrinterSettingModel> _printerConfig;
        private ISqLiteDbRepositoryService<CloudLabelTemplateCache> _cloudTemplateCache;

        /// <summary>
        /// Reads the first entry of the settings collection on each access. An empty or null
        /// collection gives a new TorrimexSetting with default values, so callers never get null.
        /// </summary>
        private TorrimexSetting _torrimexSetting => _torrimexState.GetStateCollection()?.FirstOrDefault() ?? new TorrimexSetting();
        /// <summary>
        /// Blocks on the async state read so that the synchronous methods can use it. A null result
        /// becomes an empty list.
        /// </summary>
        private List<PrinterSettingModel> _printers => _printerConfig.GetStateCollectionAsync().ConfigureAwait(false).GetAwaiter().GetResult()?.ToList() ?? new List<PrinterSettingModel>();

        /// <summary>
        /// Builds the SQLite-backed cloud template cache from the configured cache path and passes
        /// everything on to the protected constructor.
        /// </summary>
        public DefaultLabelTemplateService(
            IStateMachine<TorrimexSetting> torrimexState,
            ILocalConfigService localConfigService,
            ITemplateServiceFactory templateServiceFactory,
            ISkuRepo skuRepo,
            ICacheableRepo<string, SkuSummaryDto, SkuDetailDto> cachedSkuRepo,
            IStateMachine<PrinterSettingModel> printerConfig)
            : this(
                torrimexState,
                localConfigService,
                templateServiceFactory,
                skuRepo,
                cachedSkuRepo,
                new SqLiteDbRepositoryService<CloudLabelTemplateCache>(localConfigService.CloudTemplateCachePath),
                printerConfig)
        { }

        // Useful for testing
        protected DefaultLabelTemplateService(
            IStateMachine<TorrimexSetting> torrimexState,
            ILocalConfigService localConfigService,
            ITemplateServiceFactory templateServiceFactory,
            ISkuRepo skuRepo,
            ICacheableRepo<string, SkuSummaryDto, SkuDetailDto> cachedSkuRepo,
            ISqLiteDbRepositoryService<CloudLabelTemplateCache> templateCache,
            IStateMachine<PrinterSettingModel> printerConfig)
        {
            _torrimexState = torrimexState;
            _localConfigService = localConfigService;
            _templateServiceFactory = templateServiceFactory;
            _skuRepo = skuRepo;
            _cachedSkuRepo = cachedSkuRepo;
            _cloudTemplateCache = templateCache;
            _printerConfig = printerConfig;
        }

        /// <summary>
        /// Returns the application-level default. When UseDefaultPrinterAndTemplate is off, it
        /// succeeds with a null template and an empty message, meaning no default applies.
        /// Otherwise the selected printer's template path takes priority over SelectedTemplate. If
        /// that printer's path is set but the file is missing, the method returns false and does
        /// not try SelectedTemplate. Any exception becomes a false return with the error text in
        /// the message.
        /// </summary>
        public bool TryGetAppDefaultLabelTemplate(out TemplateWithImage template, out string message)
        {
            // Copies both values into locals once, because each property access reads state again.
            TorrimexSetting settings = _torrimexSetting;
            List<PrinterSettingModel> printers = _printers;
            template = null;
            message = string.Empty;
            try
            {
                if (!settings.UseDefaultPrinterAndTemplate)
                {
                    return true;
                }

                // The printer name must match exactly, including case. If no printer matches, or
                // its TemplatePath is empty, the code moves on to SelectedTemplate.
                PrinterSettingModel selectedPrinter = printers.FirstOrDefault(x => x.Name == settings.SelectedPrinter);

                if (selectedPrinter != null && !string.IsNullOrEmpty(selectedPrinter.TemplatePath))
                {
                    if (File.Exists(selectedPrinter.TemplatePath))
                    {
                        message = "Application Default Printer Template";
                        template = _templateServiceFactory.LoadTemplate(selectedPrinter.TemplatePath);
                        return true;
                    }

                    message = "Application Default Printer Template Missing: " + selectedPrinter.TemplatePath + ".";
                    return false;
                }

                // File.Exists is false for a null or empty path, so an unset SelectedTemplate ends
                // in the "missing" message with a blank path.
                if (File.Exists(settings.SelectedTemplate))
                {
                    message = "Application Default Template";
                    template = _templateServiceFactory.LoadTemplate(settings.SelectedTemplate);
                    return true;
                }

                message = "Default Template Missing: " + settings.SelectedTemplate + ".";
                return false;
            }
            catch (Exception e)
            {
                message = "Default Template Error: " + e.Message + ".";
                return false;
            }
        }

        /// <summary>
        /// Returns the template of the printer named printerName. If no printer has that name, or
        /// its TemplatePath is blank or whitespace, the request falls back to the application
        /// default. A configured but missing file returns false.
        /// </summary>
        public bool TryGetPrinterDefaultLabelTemplate(string printerName, out TemplateWithImage template, out string message)
        {
            TorrimexSetting appSettings = _torrimexSetting;
            template = null;
            message = string.Empty;

            try
            {
                IList<PrinterSettingModel> printerModels = _printerConfig.GetStateCollectionAsync().ConfigureAwait(false).GetAwaiter().GetResult() ?? new List<PrinterSettingModel>();
                PrinterSettingModel printer = printerModels.FirstOrDefault(x => x.Name == printerName);
                if (printer != null && !string.IsNullOrWhiteSpace(printer.TemplatePath))
                {
                    if (!File.Exists(printer.TemplatePath))
                    {
                        // When the printer with the missing file is also the application's
                        // selected printer, the message starts with "Default ".
                        if (printer.Name == appSettings.SelectedPrinter)
                        {
                            message = "Default ";
                        }

                        message += $"Printer '{printer}' Default Template Missing: {printer.TemplatePath}.";

                        return false;
                    }

                    message = "Printer Default Template";
                    template = _templateServiceFactory.LoadTemplate(printer.TemplatePath);
                    return true;
                }
            }
            catch (Exception e)
            {
                message = "Printer Default Template Error: " + e.Message + ".";
                return false;
            }

            // Fallback to the application default template
            return TryGetAppDefaultLabelTemplate(out template, out message);
        }

        // Compares the Sku's default label template id to the id of the cached cloud templates.
        public bool TryGetSkuDefaultLabelTemplate(SkuSummaryDto sku, out TemplateWithImage template, out string message, string printerName = null)
        {
            // Uses the SKU's cloud template when SKU cloud templates are enabled and a SKU is
            // given. Otherwise it falls back to the printer default when a printer name is given,
            // and to the application default when it is not.
            TorrimexSetting appSettings = _torrimexSetting;
            template = null;
            message = string.Empty;

            try
            {
                if (appSettings.UseSkuCloudTemplates && sku != null)
                {
                    bool success = GetCachedLabelTemplate(
                        sku.DefaultLabelTemplateId,
                        out template,
                        out message
                    );

                    // GetCachedLabelTemplate returns true with a null template when the SKU has no
                    // template id, and that case falls through to the defaults. A failure returns
                    // at once; its message is a pattern whose {0} and {1} are filled with "Sku"
                    // and the SKU number, for example "Sku 'A100' Default Label Template is not
                    // yet downloaded."
                    if (!success || template != null)
                    {
                        message = success ? "SKU Cloud Default Template" : string.Format(message, "Sku", sku.SkuNumber);
                        return success;
                    }
                }
            }
            catch (Exception e)
            {
                message = "Sku Default Template Error: " + e.Message + ".";
                return false;
            }

            // Fallback to the printer or application default template
            if (!string.IsNullOrWhiteSpace(printerName))
            {
                // The printer lookup itself falls back to the application default when the printer
                // has no template set.
                return TryGetPrinterDefaultLabelTemplate(printerName, out template, out message);
            }

            return TryGetAppDefaultLabelTemplate(out template, out message);
        }

        // Compares the Sku's default label template id to the id of the cached cloud templates.
        public async Task<(bool Success, TemplateWithImage Template, string Message)>
            TryGetSkuDefaultLabelTemplateAsync(Guid? skuId, string printerName = null)
        {
            // Async form that takes only a SKU id and loads the SKU details through the cached
            // repository. It returns a tuple because async methods cannot have out parameters.
            TorrimexSetting appSettings = _torrimexSetting;
            TemplateWithImage template = null;
            string message = string.Empty;

            // A null or empty id returns success with no template and skips the printer and
            // application defaults. The synchronous version, given a null SKU, does fall back to
            // them.
            if (skuId == null || skuId == Guid.Empty)
            {
                return (true,  null, message);
            }

            try
            {
                if (appSettings.UseSkuCloudTemplates)
                { 
                    SkuDetailDto skuDetailDto = await GetSkuDetailDto(skuId.Value).ConfigureAwait(false);

                    // A SKU that cannot be found also returns success with no template and skips
                    // the fallbacks.
                    if (skuDetailDto == null)
                    {
                        return (true,  null, message);
                    }

                    bool success = GetCachedLabelTemplate(
                        skuDetailDto.DefaultLabelTemplateId,
                        out template,
                        out message
                    );

                    // Same rule as the synchronous version: a failure or a loaded template ends
                    // the search here, and only "no template id" falls through.
                    if (!success || template != null)
                    {
                        message = success ? "SKU Cloud Default Template" : string.Format(message, "Sku", skuDetailDto.SkuNumber);
                        return (success, template, message);
                    }
                }
            }
            catch (Exception e)
            {
                // This also catches failures thrown while fetching the SKU details.
                return (false, null, "Sku Default Template Error: " + e.Message + ".");
            }

            // Fallback to the printer or application default template
            if (!string.IsNullOrWhiteSpace(printerName))
            {
                 bool printerSuccess = TryGetPrinterDefaultLabelTemplate(printerName, out TemplateWithImage printerTemplate, out string printerMessage);
                 return (printerSuccess, printerTemplate, printerMessage);
            }

            // This point is also reached when SKU cloud templates are turned off.
            bool success2 = TryGetAppDefaultLabelTemplate(out TemplateWithImage appTemplate, out string message2);
            return (success2, appTemplate, message2);
        }

        /// <summary>
        /// Tries the order's cloud template first. The sku argument is used only in the fallback,
        /// and it is passed without a printer name, so the chain goes from SKU to the application
        /// default and skips the printer default.
        /// </summary>
        public bool TryGetOrderDefaultLabelTemplate(OrderDetailDto order, SkuSummaryDto sku, out TemplateWithImage template, out string message)
        {
            TorrimexSetting appSettings = _torrimexSetting;
            template = null;
            message = string.Empty;
            
            try
            {

                if (appSettings.UseOrderCloudTemplates && order != null)
                {
                    bool success = GetCachedLabelTemplate(
                        order.DefaultLabelTemplateId,
                        out template,
                        out message
                    );

                    if (!success || template != null)
                    {
                        // A failure message names the order by its CustomerOrderNumber, for
                        // example "Order 'PO-7' Default Label Template ... is missing in ...".
                        message = success ? "Order Cloud Default Template" : string.Format(message, "Order", order.CustomerOrderNumber);
                        return success;
                    }
                }
            }
            catch (Exception e)
            {
                message = "Order Default Template Error: " + e.Message + ".";
                return false;
            }

            // Fallback to the sku or application default template
            return TryGetSkuDefaultLabelTemplate(sku, out template, out message);
        }

        /// <summary>
        /// Finds the printer for a template path in reverse. It returns the first printer whose
        /// TemplatePath equals the given path, ignoring case. Failing that, it returns the
        /// application's selected printer when defaults are enabled, and otherwise null. The
        /// comparison is on the text, so two different spellings of the same file will not match.
        /// </summary>
        public string TryGetPrinterForTemplate(string templateFilePath)
        {
            if (string.IsNullOrWhiteSpace(templateFilePath))
            {
                return null;
            }

            IList<PrinterSettingModel> printerModels = _printerConfig.GetStateCollectionAsync().ConfigureAwait(false).GetAwaiter().GetResult() ?? new List<PrinterSettingModel>();

            PrinterSettingModel friendlyPrinterModel = printerModels.FirstOrDefault(p => 
                !string.IsNullOrWhiteSpace(p.TemplatePath) 
                && string.Equals(p.TemplatePath, templateFilePath, StringComparison.OrdinalIgnoreCase));
            // A matching printer with an empty name is passed over, and the application setting is
            // used instead.
            if (!string.IsNullOrEmpty(friendlyPrinterModel?.Name))
            {
                return friendlyPrinterModel.Name;
            }

            TorrimexSetting appSettings = _torrimexSetting;
            if (appSettings.UseDefaultPrinterAndTemplate && !string.IsNullOrEmpty(appSettings.SelectedPrinter))
            {
                return appSettings.SelectedPrinter;
            }

            return null;
        }

        /// <summary>
        /// Cache lookup shared by the order and SKU paths. A null or Guid.Empty id returns true
        /// with a null template, meaning there is nothing to look up. A cached entry whose file
        /// exists returns true with the loaded template. Otherwise it returns false. Failure
        /// messages keep {0} and {1} placeholders for the caller to fill with string.Format.
        /// </summary>
        private bool GetCachedLabelTemplate(Guid? labelTemplateId, out TemplateWithImage template, out string message)
        {
            template = null;
            message = string.Empty;

            if (labelTemplateId.HasValue && labelTemplateId != Guid.Empty)
            {
                // Get the associated cloud template model from the local cache.
                CloudLabelTemplateCache cachedTemplateModel = _cloudTemplateCache.FirstOrDefaultWithChildren(x => x.TemplateId == labelTemplateId);

                if (cachedTemplateModel != null)
                {
                    // The cached entry gives only a file name, and that file is expected directly
                    // inside CloudTemplatesFolderPath.
                    string templatePath = Path.Combine(_localConfigService.CloudTemplatesFolderPath, cachedTemplateModel.OriginalFilename);

                    if (!File.Exists(templatePath))
                    {
                        message = "{0} '{1}' Default Label Template '" + cachedTemplateModel.OriginalFilename + "' is missing in '" + _localConfigService.CloudTemplatesFolderPath + "'.";
                        return false;
                    }

                    template = _templateServiceFactory.LoadTemplate(templatePath);
                    return true;
                }

                message = "{0} '{1}' Default Label Template is not yet downloaded.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets SKU details through the cached repository, keyed by the id as a string. It supplies
        /// a stub summary that holds only the Id, and a detail getter that calls the SKU
        /// repository.
        /// </summary>
        private async Task<SkuDetailDto> GetSkuDetailDto(Guid skuId)
        {
            SkuDetailDto sku = await _cachedSkuRepo.CachedGetAsync(

                skuId.ToString(),

                summaryGetter: () => Task.FromResult(new SkuSummaryDto { Id = skuId }),

                detailGetter: async id => await _skuRepo.GetSku(id)

            );

            return sku;
        }
    }
}
