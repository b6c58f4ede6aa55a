/*
 * Declares four PDF exports: requisition performance, shipment accuracy, generic and custom. Each
 * takes its own DTO, a target filePath and an optional fileName, and returns a bool for the
 * outcome.
 */
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.CustomReport;

namespace Torrimex.Client.Contract.Repo
{
    public interface ICustomReportRepo:IBaseWebRepo
    {
       Task<bool> ExportRequisitionPerformancePdf(GenericReportPrintDto dto, string filePath, string fileName = ""); 
       Task<bool> ExportShipmentAccuracyPdf(ShipmentAccuracyPrintDto dto, string filePath, string fileName=""); 
       Task<bool> ExportGenericPdf(GenericReportPrintDto dto, string filePath, string fileName = ""); 
       Task<bool> ExportCustomPdf(CustomPdfExportDto dto, string filePath, string fileName = ""); 
    }
}
