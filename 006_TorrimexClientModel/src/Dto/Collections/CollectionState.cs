namespace Torrimex.Client.Model.Dto.Collections
{
    /// <summary>
    /// Enum for whether retrieving all collections, only Active collections or only completed collections.
    /// </summary>
    public enum CollectionState
    {
        /// <summary>
        /// Any is 0, so an unset filter matches all collections.
        /// </summary>
        Any = 0,
        ActiveOnly,
        CompleteOnly,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Active = ActiveOnly,
        Completed = CompleteOnly,
        Both = Any
    }
}
