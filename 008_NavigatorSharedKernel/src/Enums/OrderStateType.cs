namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Same names and numbers as the client model's copy.
    /// </summary>
    public enum OrderStateType
    {
        Open = 0,
        Allocating = 1,
        Allocated = 2,
        Dispatched = 3,
        Receiving = 4,
        Received = 5,
        Completed = 6,
        Cancelled = 7,
    }
}
