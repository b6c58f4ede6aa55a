/*
 * Kinds of error recorded against an order, numbered 0 to 4.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum OrderRecordErrorType
    {
        FromPlace,
        CustomProperty,
        OrderQty,
        ItemStateNotAllowed,
        InvalidOrderSku,
    }
}
