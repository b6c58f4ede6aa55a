/*
 * Looks up default label templates at app, printer, SKU and order level with the try pattern: a
 * bool reports success, and out parameters carry the template and a message. The async SKU variant
 * returns the same three values as a tuple, since async methods cannot have out parameters, and
 * TryGetPrinterForTemplate returns a string for a template file path.
 */
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IDefaultLabelTemplateService
    {
        bool TryGetAppDefaultLabelTemplate(out TemplateWithImage template, out string message);
        bool TryGetPrinterDefaultLabelTemplate(string printerName, out TemplateWithImage template, out string message);
        bool TryGetSkuDefaultLabelTemplate(SkuSummaryDto sku, out TemplateWithImage template, out string message, string printerName = null);
        Task<(bool Success, TemplateWithImage Template, string Message)> TryGetSkuDefaultLabelTemplateAsync(Guid? skuId, string printerName = null);
        bool TryGetOrderDefaultLabelTemplate(OrderDetailDto order, SkuSummaryDto sku, out TemplateWithImage template, out string message);
        string TryGetPrinterForTemplate(string templateFilePath);
    }
}
