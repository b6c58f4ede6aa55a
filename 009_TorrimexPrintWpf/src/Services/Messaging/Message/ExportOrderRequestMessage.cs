using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.Wpf.Services.Messaging.Message
{
    /// <summary>
    /// Asks for an order's tag numbers to be exported with an export template.
    /// </summary>
    public class ExportOrderRequestMessage
    {
        public ExportOrderRequestMessage(OrderSummaryDto order, ExportModel exportModel)
        {
            Order = order;
            ExportModel = exportModel;
        }

        /// <summary>
        /// The order to export.
        /// </summary>
        public OrderSummaryDto Order { get; }

        /// <summary>
        /// The export template (columns and file settings) to use.
        /// </summary>
        public ExportModel ExportModel { get; }
    }
}
