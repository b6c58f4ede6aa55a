/*
 * Order save outcome by sign: Success 1, NotRequired 0 (the default), Failed -1.
 */
namespace Torrimex.Client.Model.Orders
{
    public enum ProcessingOrderSaveResult
    {
        Success = 1,
        NotRequired = 0,
        Failed = -1
    }
}
