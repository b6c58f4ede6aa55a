/*
 * Exports the order with the given id asynchronously, using an export model.
 */
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IOrderExporter
    {
        Task ExportOrderAsync(Guid orderId, ExportModel model);
    }
}
