namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// No explicit values, so RecordSaved is 0 and None is 5. Inserting a member would shift every
    /// later value.
    /// </summary>
    public enum DbOperationResult
    {
        RecordSaved,
        ValidationError,  // Validation failed for insert or Update Operation
        ReferenceError, // The record in which a insert or update was to be performed is referenced by a different record(s)
        OperationFailed,
        RecordDeleted,
        None
    }
}
