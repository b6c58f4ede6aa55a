using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.Wpf.Extensions
{
    /// <summary>
    /// Builds the print model of one order line for the order print wizards.
    /// </summary>
    public static class OrderPrintModelExtensions
    {
        /// <summary>
        /// A copy of the wizard's model (printer, template, print type) for the line: its SKU's
        /// label properties, the order's properties, the template's substrings and the count.
        /// </summary>
        public static async Task<PrintModel> ToOrderLinePrintModelAsync(this PrintModel prototype, OrderDetailDto order,
            ReadOrderSkuDto line, int quantity, ISkuRepo skuRepo, ISubStringService subStringService,
            ITemplateServiceFactory templateServiceFactory)
        {
            var model = prototype.Clone();
            model.OrderId = order.Id;
            model.SkuSummary = line;
            model.Name = line.Name;
            model.Description = order.CustomerOrderNumber;
            model.PrintQuantity = quantity;
            model.PrintProperties = subStringService.GetSubStringList(await skuRepo.GetSku(line.Id));
            model.AddOrderPrintProperties(order, line);
            model.PrintProperties = templateServiceFactory.Resolve(model.PrintTemplate.TemplateType)
                .CombineWithTemplateSubstrings(model.PrintProperties, model.PrintTemplate.TemplatePath);
            return model;
        }
    }
}
