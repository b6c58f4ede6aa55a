using System.Collections.Generic;

namespace Torrimex.Client.Contract.Repo.Cache
{
    /// <summary>
    /// Caches key value pairs.
    /// </summary>
    /// <typeparam name="T">The Stored Object Type.</typeparam>
    public interface ICache<T>
    {
        /// Push(key, stored object) -> void 
        void Push(ICachedEntity<T> entity);

        /// <summary>
        /// List full of key, stored object pairs. Nullable paramater of maxAmount, will copy the entire cache if not overridden.
        /// </summary>
        /// <returns>A copy of the cache</returns>
        IList<ICachedEntity<T>> CopyCache(int? maxCopy = null);

        /// Remove(key) -> void 
        void Remove(string id);
    }
}
