/*
 * Payloads for printing reports. GenericReportPrintDto holds single fields as strings and nests
 * tables as lists of rows, each row a string array. RequistionPerformanceResultsPrintDto holds one
 * order's row, with its dates already formatted as strings.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.CustomReport
{
    public class GenericReportPrintDto
    {
        public Guid TemplateId { get; set; }
        public string ReportName { get; set; }
        public string PageOrientation { get; set; }
        public List<string> SingleReportFields { get; set; }
        public List<string[]> ReportTableHeaders { get; set; }
        public List<List<string[]>> ReportTables { get; set; }
        public List<string[]> ReportTableAggregates { get; set; }
    }

    public class RequistionPerformanceResultsPrintDto
    {
        public string OrderNum { get; set; }
        public string RequisitionDate { get; set; }
        public string DeliveryDate { get; set; }
        public int TotalLineItems { get; set; }
        public int Duration { get; set; }
    }
}
