/*
 * Turns each row of an imported file into a SKU label print job. The import template first yields
 * the lookup and quantity columns. Each row's lookup value is then resolved to a SKU through a
 * cache backed by the SKU repository. GetPrintJob merges the SKU's substrings with the row's
 * passthrough values, picks the template and printer, and has the print job factory build the job.
 * A failing row is logged and recorded by its zero-based index without stopping the rest.
 */
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class SkuLookupAndPrintProcessor : FileImportProcessorBase, IFileImportProcessor
    {
        private readonly ISkuRepo _skuRepo;
        private readonly ICacheableRepo<string, SkuSummaryDto, SkuDetailDto> _cachedSkuRepo;
        private readonly ITemplateServiceFactory _templateServiceFactory;
        private readonly IDefaultLabelTemplateService _defaultLabelTemplateService;

        /// <summary>
        /// Set to PrintSkuTag by the constructor; it is protected and writable so a derived
        /// constructor can replace it before GetPrintJob copies it into any print model.
        /// </summary>
        protected PrintModelType _printType;

        public SkuLookupAndPrintProcessor(ILogService logService,
            IPrintJobFactory printJobFactory,
            ISubStringService substringService,
            ICacheableRepo<string, SkuSummaryDto, SkuDetailDto> cachedSkuRepo,
            ICsvReader csvReader,
            ISkuRepo skuRepo,
            ITemplateServiceFactory templateServiceFactory,
            IDefaultLabelTemplateService defaultLabelTemplateService)
            : base(logService, csvReader, printJobFactory, substringService)
        {
            _cachedSkuRepo = cachedSkuRepo;
            _skuRepo = skuRepo;
            _templateServiceFactory = templateServiceFactory;
            _defaultLabelTemplateService = defaultLabelTemplateService;
            _printType = PrintModelType.PrintSkuTag;
        }

        public async Task<FileImportResult> GeneratePrintJobsAsync(PrintFromFileInputModel inputModel, string filePath)
        {
            var errorRows = new Dictionary<int, string>();

            //Validate File Data
            var skuLookupModel = TryGetLookupModel(inputModel.ImportTemplate);

            // These template lookups run before and outside the per-row try block, so an exception
            // from them escapes to the caller instead of becoming a row error.
            var skuLookUpPropInfo = TryGetLookupPropertyInfo(inputModel.ImportTemplate, skuLookupModel, typeof(SkuSummaryDto));

            var qtyModel = TryGetQuantityModel(inputModel.ImportTemplate);

            //Parse file data and create print jobs
            var fileData = GetFileImportData(filePath, inputModel);

            var printJobList = new List<IPrintJob>();

            // Incremented at the top of each iteration, so the first row is 0; failed rows are
            // counted too, so errorRows keys are unique and match row positions.
            var index = -1;

            foreach (var row in fileData.ToList())
            {
                index++;

                object skuLookUpValue = null;
                // A row without the lookup column leaves skuLookUpValue null, which the check
                // below turns into a row error.
                row.TryGetValue(skuLookupModel.Key.ToString(), out skuLookUpValue);

                SkuDetailDto skuDetailDto = null;

                try
                {
                    var skuCountValue = TryGetQuantityValue(qtyModel, row);

                    var passthroughPropertySubstrings = GetPassthroughPropertySubstrings(row, inputModel.ImportTemplate);

                    if (skuLookUpValue == null)
                    {
                        throw new ArgumentNullException(string.Format("SkuLookUpValue '{0}' is not correct. Check input file and try again", skuLookUpValue));
                    }

                    // If this yields null, GetPrintJob throws no later than when it reads
                    // skuDetailDto.Name, and the row is recorded as failed below.
                    skuDetailDto = await GetSkuDetailDto(skuLookUpPropInfo, skuLookUpValue);

                    var printJob = GetPrintJob(inputModel, skuCountValue, skuDetailDto, passthroughPropertySubstrings);
                    if (printJob != null)
                    {
                        printJobList.Add(printJob);
                        continue;
                    }

                    throw new InvalidOperationException("Failed to create PrintJob.");
                }
                catch (Exception ex)
                {
                    // Recording the message and continuing lets later rows still produce jobs: if
                    // only the row at index 2 of five fails, the result holds four jobs and
                    // errorRows maps 2 to that message. A null job from the factory also ends up
                    // here.
                    _logService.LogMessage(string.Format("Error parsing file {0} at index {1}. Exception Message {2}", filePath, index, ex.Message), ErrorLevel.Error, ex);
                    errorRows.Add(index, ex.Message);
                    continue;
                }
            }

            return new FileImportResult(printJobList, errorRows);
        }

        private IPrintJob GetPrintJob(PrintFromFileInputModel inputModel, int skuCountValue, 
            SkuDetailDto skuDetailDto, List<SubstringPropertyModel> passthroughPropertySubstrings)
        {
            var printTemplate = inputModel.PrintTemplate;

            // The default label service is optional; when it reports a SKU-specific template that
            // is not null, that template replaces the input model's template.
            if (_defaultLabelTemplateService != null &&
                _defaultLabelTemplateService.TryGetSkuDefaultLabelTemplate(skuDetailDto, out var templateWithImg, out var encodedImg, inputModel.Printer))
            {
                if (templateWithImg != null)
                    printTemplate = templateWithImg;
            }

            // A printer mapped to the chosen template's path wins; a null or empty answer, a null
            // template or a missing service falls back to inputModel.Printer.
            var tryGetPrinter = printTemplate != null ? _defaultLabelTemplateService?.TryGetPrinterForTemplate(printTemplate.TemplatePath) : null;
            var printer = string.IsNullOrEmpty(tryGetPrinter) ? inputModel.Printer : tryGetPrinter;

            // The row's passthrough values are merged over the SKU's substrings, replacing the
            // value of any entry with the same SubStringName and appending the rest; the row
            // quantity becomes PrintQuantity.
            var printModel = new PrintModel()
            {
                Id = Guid.NewGuid(),
                Name = skuDetailDto.Name,
                Description = skuDetailDto.Description,
                CurrentPrintQuantity = 0,
                ExistingItemTag = null,
                PrintProperties = _substringService.MergeSubStringList(_substringService.GetSubStringList(skuDetailDto), passthroughPropertySubstrings),
                OrderId = default(Guid?),
                Printer = printer,
                PrintTemplate = printTemplate,
                PrintType = _printType,
                PrintQuantity = skuCountValue,
                SkuSummary = skuDetailDto,
                UseInnerSku = false
            };

            var printJob = _printJobFactory.Create(printModel);

            _logService.LogMessage(
                string.Format("Print Model :{0} with Id {1} assigned to Print Job {2}", printModel.Name, printModel.Id, printJob));

            return printJob;
        }

        private async Task<SkuDetailDto> GetSkuDetailDto(PropertyInfo skuLookUpPropInfo, object skuLookUpValue)
        {
            // The cache is keyed by the lookup value's string form and is given two loaders. One
            // builds an equality query on the lookup property and returns the first SKU summary,
            // or null when the query returns null or nothing. The other fetches a SKU by id
            // through GetSku.
            var skuDetailDto = await _cachedSkuRepo.CachedGetAsync(skuLookUpValue.ToString(), async () =>
                {
                    var skuQuery = QueryBuilder<SkuSummaryDto>
                        .NewQuery(skuLookUpPropInfo, skuLookUpValue, ComparisonOperator.Equals)
                        .Build();

                    return (await _skuRepo.QuerySkus(skuQuery))?.ToList()?.FirstOrDefault();
                },
                async id => await _skuRepo.GetSku(id));

            return skuDetailDto;
        }
    }
}
