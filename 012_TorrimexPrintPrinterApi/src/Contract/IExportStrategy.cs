using Torrimex.Print.PrinterApi.Model;
using Navigator.SharedKernel.Integration.Dto;
using OfficeOpenXml;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Writes one part of an order into the shared Excel package.
    /// </summary>
    public interface IExportStrategy
    {
        Task ProcessOrderComponentAsync(ExportModel exportModel, IntegrationDtos.OrderIntegrationDto orderDto, ExcelPackage excelPackage);
    }

}
