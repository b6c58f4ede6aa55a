/*
 * Payload for printing a shipment accuracy report over a date range. It holds the minimum, maximum
 * and average accuracy, graph data carried as a string, and one result per order giving its line
 * items, the items received and the received percentage.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.CustomReport
{
    public class ShipmentAccuracyPrintDto
    {
        public Guid TemplateId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal MinAccuracy { get; set; }
        public decimal MaxAccuracy { get; set; }
        public decimal AvgAccuracy { get; set; }
        public string ReportGraphData { get; set; }
        public List<ShipmentAccuracyResultsPrintDto> Results { get; set; }
    }

    public class ShipmentAccuracyResultsPrintDto
    {
        public string OrderNum { get; set; }
        public string RequisitionDate { get; set; }
        public int TotalLineItems { get; set; }
        public int TotalReceived { get; set; }
        public decimal ReceivedPercentage { get; set; }
    }
}
