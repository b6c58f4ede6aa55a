namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Pending database action of an entity. The first four keep the client model's numbers; New,
    /// SoftDeleted and HardDeleted follow them.
    /// </summary>
    public enum TrackingState
    {
        Unchanged = 0,
        Added = 1,
        Modified = 2,
        Deleted = 3,
        New = 4,
        SoftDeleted = 5,
        HardDeleted = 6
    }
}
