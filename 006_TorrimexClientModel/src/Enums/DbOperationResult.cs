namespace Torrimex.Client.Model.Enums
{
    /// <summary>
    /// RecordSaved is 0 and None is 5, so an unset result reads as RecordSaved, not None.
    /// </summary>
    public enum DbOperationResult
    {
        /// <summary>
        /// Legacy - same as RecordSaved, is used for Inserting/Updating in this case, no delete operations were needed
        /// </summary>
        RecordSaved,
        ValidationError,
        ReferenceError,
        OperationFailed,
        RecordDeleted,
        None,
        RecordInserted,
        RecordUpdated,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Success,
        Error,
        Failure,
        Added,
        Updated,
        NothingToDo,
        Rejected,
        Insert,
        Update,
        Exists,
        NotFound,
        Failure_DbUpdateConcurrencyException,
        Unchanged,
        EntityOutOfDate,
        ChangesSaved,
        DeleteSuccessful,
        NoUpdatesFound,
        Saved,
        NoAction,
        Ignored,
        Failed,
        OperationCompleted,
        NotSyncable
    }
}
