namespace Torrimex.Client.Model.Enums;

public enum DataAccessMode
{
    /// <summary>
    /// Each value is one bit, with Read highest and not in CRUD order. Read|Update gives 10.
    /// </summary>
    Create          = 0b0100,
    Read            = 0b1000,
    Update          = 0b0010,
    Delete          = 0b0001,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    Add = Create,
    Edit = Update,
    Write = Update,
    Query = Read,
    ReadOwn = Read,
    Unrestricted = Create | Read | Update | Delete
}
