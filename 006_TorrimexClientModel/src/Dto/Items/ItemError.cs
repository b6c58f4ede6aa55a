namespace Torrimex.Client.Model.Dto.Items;

/// <summary>
/// Each error enum starts at 0, so ItemDoesntExist is 0 in all three.
/// </summary>
public enum ItemDeleteError
{
    ItemDoesntExist,
    ItemStateNotDeletable
}

public enum ItemConsumeError
{
    ItemDoesntExist,
    ItemAlreadyConsumed,
    ItemStateChangeNotAllowed,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    ItemNotFoundLocally
}

public enum ItemRestoreError
{
    ItemDoesntExist,
    ItemNotConsumed,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    ItemNotFoundLocally
}
