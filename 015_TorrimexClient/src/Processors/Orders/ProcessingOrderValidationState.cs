/*
 * Declares the order enums: the stage an order may enter, a save outcome, and a line validation
 * outcome.
 */
using Autofac.Features.AttributeFilters;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Common.Processors.Orders.Models;

namespace Torrimex.Client.Processors.Orders
{
    public enum OrderProcessStage
    {
        CannotProcess,
        CanAllocate,
        CanReceive,
        CanDispatch
    }

    public enum ProcessingOrderSaveResult
    {
        /// <summary>
        /// Explicit values make NotRequired the zero default and place Failed below it.
        /// </summary>
        Success = 1,
        NotRequired = 0,
        Failed = -1
    }

    public enum OrderValidationState
    {
        InvalidOrderState,
        Valid,
        SkuOver,
        SkuUnder
    }
}
