/*
 * Order kinds are implicitly numbered 0 to 6, and Inbound is the default value.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum BaseOrderType
    {
        Inbound = 0,
        Replenishment,
        Outbound,
        OutboundValidate,
        Transfer,
        Loan,
        Return
    }
}
