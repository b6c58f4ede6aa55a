/*
 * Print template kinds, from order documents to search, PDF and performance reports.
 */
namespace Torrimex.Client.Model.Enums;
public enum PrintTemplateType
{
    InboundOrder,
    OutboundOrder,
    TransferOrder,
    LoanOrder,
    AdvancedSearch,
    GenericPdf,
    CustomPdf,
    RequisitionPerformance,
    ShipmentAccuracy
}
