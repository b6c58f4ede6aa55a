/*
 * How strictly an order receipt is constrained. Strict is 0, the default.
 */
namespace Torrimex.Client.Model.Enums;

public enum OrderReceiptConstraintType
{
    Strict,
    Any,
}
