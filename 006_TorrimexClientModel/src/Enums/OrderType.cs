/*
 * Order kinds, numbered 0 to 5 in declaration order.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum OrderType
    {
        Inbound,
        Replenishment,
        Outbound,
        Transfer,
        Return,
        Loan,
    }
}
