/*
 * Processes one order component for export, given the export model, the order's integration DTO
 * and the Excel package being built.
 */
using Torrimex.Print.PrinterApi.Model;
using IntegrationDtos = Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using OfficeOpenXml;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IExportStrategy
    {
        Task ProcessOrderComponentAsync(ExportModel exportModel, IntegrationDtos.OrderIntegrationDto orderDto, ExcelPackage excelPackage);
    }

}
