/*
 * Wraps a private in-memory cache whose entries are all stored as T, so each manager instance
 * holds its own set of entries. Callers build keys with GenerateKey, for example "Order_42" for T
 * named Order and uniqueName "42". They then add, read, test or remove entries by that key, and
 * every write, skip, read, miss and removal is logged. AddOrUpdateCache skips the write when the
 * stored value's top-level public properties already equal the new value's, unless ignoreExisting
 * is set. The Async methods run the matching synchronous method on a thread-pool task through
 * Task.Run.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Interfaces;
using Newtonsoft.Json;

namespace Navigator.SharedKernel.GlobalHelpers
{
  public class MemoryCacheManager<T>
  {
    #region INTERNALS

    /// <summary>
    /// Created per instance, so two managers never see each other's entries, even when they share
    /// the same T.
    /// </summary>
    private readonly MemoryCache _memoryCache;
    private readonly ILogger _logger;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="logger"></param>
    public MemoryCacheManager(ILogger logger)
    {
      _memoryCache = new MemoryCache(new MemoryCacheOptions());

      // A null logger is rejected at construction, so every later Log call has a target.
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    #endregion
    #region GENERAL

    /// <summary>
    /// Generate a cache key using the <see cref="T"/> class name and <paramref name="uniqueName"/>
    /// </summary>
    /// <param name="uniqueName"></param>
    /// <returns></returns>
    public string GenerateKey(string uniqueName) =>
      $"{typeof(T).Name}_{uniqueName}";

    /// <summary>
    /// Adds or updates an item in the cache, with additional configuration options.
    /// </summary>
    /// <param name="key">The cache key</param>
    /// <param name="data">The data to cache</param>
    /// <param name="cacheDuration">The duration the cache will live</param>
    /// <param name="ignoreExisting">To set whether to check if the old object is the same</param>
    public async Task AddOrUpdateCacheAsync(string key, T data, TimeSpan cacheDuration, bool ignoreExisting = false) =>
      await Task.Run(() => AddOrUpdateCache(key, data, cacheDuration, ignoreExisting));

    /// <summary>
    /// Adds or updates an item in the cache, with additional configuration options.
    /// </summary>
    /// <param name="key">The cache key</param>
    /// <param name="data">The data to cache</param>
    /// <param name="cacheDuration">The duration the cache will live</param>
    /// <param name="ignoreExisting">To set whether to check if the old object is the same</param>
    public void AddOrUpdateCache(string key, T data, TimeSpan cacheDuration, bool ignoreExisting = false)
    {
      // Absolute expiry counted from this moment: the entry is dropped after cacheDuration whether
      // or not it is read in the meantime.
      var cacheOptions = new MemoryCacheEntryOptions
      {
        AbsoluteExpirationRelativeToNow = cacheDuration
      };

      // Only this class writes to the cache and always as T, so a hit here yields the stored T
      // value.
      var existsInCache = _memoryCache.TryGetValue(key, out T cacheData);
      // This reduces to ignoreExisting, or no entry, or the properties differ. When an equal value
      // is already cached and ignoreExisting is false, nothing is written, so the old entry keeps
      // its original expiry instead of being renewed.
      if (ignoreExisting || !existsInCache || (!ignoreExisting && existsInCache && !ArePropertiesEqual(cacheData, data)))
      {
        // The whole value is serialized to JSON for the log on every write, and the timeout is
        // logged in days, so a 12-hour duration appears as 0.5.
        _logger.Log($@"{(ignoreExisting
                      ? "Adding to cache (ignoreExisting)"
                      : "Adding to cache (existing data is not equal)")}" +
                    $": Key = {key}, Timeout = {cacheDuration.TotalDays}, Data = {JsonConvert.SerializeObject(data)}");
        // Set replaces any entry under the same key and starts a fresh expiry with the new
        // options.
        _memoryCache.Set(key, data, cacheOptions);
      }
      else _logger.Log($"Not updating cache for key '{key}' because values are equal.");
    }

    /// <summary>
    /// Removes an item from the cache (asynchronously).
    /// </summary>
    /// <param name="key"></param>
    public async Task RemoveFromCacheAsync(string key) =>
      await Task.Run(() => RemoveFromCache(key));

    /// <summary>
    /// Removes an item from the cache.
    /// </summary>
    /// <param name="key"></param>
    public void RemoveFromCache(string key)
    {
      // Removing a key that is not present does nothing, but the removal message is still logged.
      _memoryCache.Remove(key);
      _logger.Log($"Removed key '{key}' from cache");
    }

    #endregion
    #region GETTERS

    /// <summary>
    /// Gets an item from the cache.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public async Task<T> GetFromCacheAsync(string key) =>
      await Task.Run(() => GetFromCache(key));

    /// <summary>
    /// Gets an item from the cache.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public T GetFromCache(string key)
    {
      if (_memoryCache.TryGetValue(key, out T cacheData))
      {
        _logger.Log($"Retrieved from cache: {key}");
        return cacheData;
      }

      _logger.Log($"Key '{key}' not found in the cache.");
      // A miss returns default(T), which is null for reference types and zero for value types. A
      // stored default value therefore looks the same as a miss, and ExistsInCache is what tells
      // the two apart.
      return default(T);
    }

    /// <summary>
    /// Is key in cache already
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool ExistsInCache(string key) =>
      _memoryCache.TryGetValue(key, out _);

    #endregion
    #region INTERNAL

    /// <summary>
    /// Compare two objects to see if the values are the same
    /// </summary>
    /// <param name="oldObject"></param>
    /// <param name="newObject"></param>
    /// <returns></returns>
    private bool ArePropertiesEqual(T oldObject, T newObject)
    {
      // Two nulls count as equal, so caching null over a cached null is skipped unless
      // ignoreExisting is set.
      if (oldObject == null && newObject == null) return true;
      if (oldObject == null || newObject == null) return false;

      // The runtime type of the old value decides which properties are read from both objects.
      var type = oldObject.GetType();

      // Compare primitive and string types directly
      if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return Equals(oldObject, newObject);

      // For complex types, compare the top-level property values
      var properties = type.GetProperties();
      // Only top-level public properties are compared, using Equals. A property that holds a list
      // with the same items but a different list instance therefore counts as different, unless
      // that type overrides Equals.
      foreach (var property in properties)
      {
        var oldValue = property.GetValue(oldObject);
        var newValue = property.GetValue(newObject);

        if (!Equals(oldValue, newValue)) return false;
      }

      // A type with no public properties always compares equal here, so such values are only
      // replaced when ignoreExisting is true or the entry has expired.
      return true;
    }

    #endregion
  }
}
