/*
 * Runs the SKU lookup-and-print import unchanged except for the print type. Its constructor body
 * runs after the base constructor has set PrintSkuTag, so every print model this processor builds
 * is marked PrintSkuTagAndCreateItem instead.
 */
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class SkuLookupCreateAndPrintProcessor : SkuLookupAndPrintProcessor
    {
        public SkuLookupCreateAndPrintProcessor(ILogService logService, IPrintJobFactory printJobFactory, ISubStringService substringService, ICacheableRepo<string, SkuSummaryDto, SkuDetailDto> cachedSkuRepo, ICsvReader csvReader, ISkuRepo skuRepo, ITemplateServiceFactory templateServiceFactory, IDefaultLabelTemplateService defaultLabelTemplateService)
            : base(logService, printJobFactory, substringService, cachedSkuRepo, csvReader, skuRepo, templateServiceFactory, defaultLabelTemplateService)
        {
            _printType = PrintModelType.PrintSkuTagAndCreateItem;
        }
    }
}
