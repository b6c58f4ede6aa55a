/*
 * Base for repositories that resolve a key to a summary, then fetch the matching detail object and
 * keep it in an in-memory cache with 30 minutes of absolute expiry. Subclasses supply the two
 * lookups, while the second CachedGetAsync overload takes them as delegates and shares the same
 * cache.
 */
using Torrimex.Client.Model.Dto;
using Torrimex.Print.PrinterApi.Contract;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    using System;
    using System.Runtime.Caching;
    using System.Threading.Tasks;

    public abstract class CacheableRepoBase<TKey, TSummaryDto, TDetailDto> : ICacheableRepo<TKey, TSummaryDto, TDetailDto>
      where TSummaryDto : EntityDtoBase
      where TDetailDto : TSummaryDto
    {
        private MemoryCache _memCache;

        protected abstract Task<TSummaryDto> GetSummaryDtoAsync(TKey key);
        protected abstract Task<TDetailDto> GetDetailDtoAsync(Guid id);

        public CacheableRepoBase()
        {
            _memCache = new MemoryCache(nameof(TDetailDto));
        }

        /// <summary>
        /// The summary lookup runs on every call; only the detail is cached, under the detail type
        /// name plus the summary Id, for example "SkuDetailDto_" followed by the Guid.
        /// </summary>
        public async Task<TDetailDto> CachedGetAsync(TKey tProp)
        {
            var summary = await GetSummaryDtoAsync(tProp);
            var cacheKey = typeof(TDetailDto).Name + "_" + summary.Id;
            var resultFromCache = _memCache.Get(cacheKey);
            if (resultFromCache != null)
            {
                return (TDetailDto)resultFromCache;
            }

            var detail = await GetDetailDtoAsync(summary.Id);
            // A null detail is returned without caching, so the next call fetches it again.
            if (detail != null)
            {
                _memCache.Add(cacheKey, detail, new CacheItemPolicy { AbsoluteExpiration = DateTime.Now.AddMinutes(30), RemovedCallback = args => { } });
                // A second entry maps the Id string to the detail's cache key with the same
                // expiry; MemoryCache.Add leaves an existing entry in place.
                _memCache.Add(summary.Id.ToString(), cacheKey, DateTime.Now.AddMinutes(30));
            }
            return detail;
        }

        public async Task<TDetailDto> CachedGetAsync(
            TKey tProp,
            Func<Task<TSummaryDto>> summaryAsyncGetter,
            Func<Guid, Task<TDetailDto>> detailAsyncGetter)
        {
            var summary = await summaryAsyncGetter();
            var cacheKey = typeof(TDetailDto).Name + "_" + summary.Id;
            var resultFromCache = _memCache.Get(cacheKey);
            if (resultFromCache != null)
            {
                return (TDetailDto)resultFromCache;
            }

            var detail = await detailAsyncGetter(summary.Id);
            if (detail != null)
            {
                _memCache.Add(cacheKey, detail, new CacheItemPolicy { AbsoluteExpiration = DateTime.Now.AddMinutes(30), RemovedCallback = args => { } });
                _memCache.Add(summary.Id.ToString(), cacheKey, DateTime.Now.AddMinutes(30));
            }

            return detail;
        }
    }
}
