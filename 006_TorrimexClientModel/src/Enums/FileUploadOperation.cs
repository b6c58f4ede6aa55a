namespace Torrimex.Client.Model.Enums
{
    public enum FileUploadOperation
    {
        /// <summary>
        /// CreateOrUpdate is 0, so an unset operation creates or updates.
        /// </summary>
        CreateOrUpdate = 0,
        UpdateOnly,
        CreateIgnoreExisting,
        Delete,
        /// <summary>
        /// Creates the rows not found by the unique property and updates the others (bulk item
        /// creation keyed by tag number); the same value as CreateOrUpdate.
        /// </summary>
        Update = CreateOrUpdate,
    }
}
