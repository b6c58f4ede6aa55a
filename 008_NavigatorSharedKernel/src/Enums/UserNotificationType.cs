namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Category of a user notification; same names and numbers as the client model's copy.
    /// </summary>
    public enum UserNotificationType
    {
        Alert,
        Inventory,
        CycleCount,
        Order,
        Task
    }
}
