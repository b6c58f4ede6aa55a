namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Same names and numbers as the client model's copy; Inbound is 0.
    /// </summary>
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
