/*
 * Holds relative route strings for the custom report export service; the two print actions use
 * lowercase hyphenated names, unlike the PascalCase export actions.
 */
namespace Torrimex.Client.Model.RelativeUri
{
    public static class CustomReportUri
    {
        public static string ServiceName => "Api/CustomReport";

        public static string ExportCustomPdf => "CustomPdfExport";

        public static string ExportGenericPdf => "GenericPdfExport";


        public static string ExportShipmentAccuracyPdf => "print-shipment-accuracy";

        public static string ExportRequisitionPerformancePdf => "print-requisition-performance";

    }
}
