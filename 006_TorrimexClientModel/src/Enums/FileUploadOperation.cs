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
        /// Update existing entities only; the same value as UpdateOnly.
        /// </summary>
        Update = UpdateOnly,
    }
}
