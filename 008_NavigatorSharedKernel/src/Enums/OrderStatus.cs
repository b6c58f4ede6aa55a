namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Same names and numbers as the client model's copy; Ready is 0.
    /// </summary>
    public enum OrderStatus
    {
        Ready,
        Processing,
        Errored
    }
}
