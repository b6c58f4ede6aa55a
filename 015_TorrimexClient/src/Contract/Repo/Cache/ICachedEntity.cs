namespace Torrimex.Client.Contract.Repo.Cache
{
    /// <summary>
    /// Caches Entity Data For Offline use.
    /// </summary>
    public interface ICachedEntity<T>
    {
        /// <summary>
        /// The unique id of the cached entity.
        /// </summary>
        string Id { get; set; }


        /// <summary>
        /// The entity that is been cached.
        /// </summary>
        T Entity { get; set; }

        /// <summary>
        /// Any additional data that will be appended to the cached entity.
        /// </summary>
        string Extra { get; set; }

    }
}
