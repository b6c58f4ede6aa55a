/*
 * Wraps the inherited web posting with a retry queue. Post sends an entity straight away, and if
 * the send throws and a cache was supplied, it stores the entity under its Id together with the
 * extra text so it can be resent later. PostCache takes a batch from that cache, resends each
 * entity with the extra text it was stored with, and removes the ones that succeed, so repeated
 * flushes only retry what is still failing. Each operation has a bool form and a form returning a
 * typed response T. The typed flush treats a null response as a failure and logs each entity it
 * flushes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Cache;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model;
using Torrimex.Client.Repo.Cache;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Abstract, so a concrete repo supplies the cache and endpoint and calls these methods, as
    /// ClusterCachedRepo does.
    /// </summary>
    public abstract class CachedWebRepo : WebRepo
    {
        /// <summary>
        /// In the code shown, only the typed PostCache uses this, to record each flushed entity.
        /// </summary>
        protected readonly ILogOuttputer _logOuttputer;
        
        protected CachedWebRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpTransferer transferer,
            IAuthorisedHttpTransferConfigService authorisedConfigService,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser,
            ILogOuttputer logOuttputer,
            string service) : 
            base(authenticationRepo, onlineConnectivityService, transferer, authorisedConfigService, serverLocationService, serialiser,  service)
        {
            _logOuttputer = logOuttputer;
        }

        /// <summary>
        /// Attempts to send the DTO straight to the API.
        /// If this fails, but the DTO can be cached, and a cache is provided -> the operation caches the DTO for a later retry.
        /// </summary>
        public async Task<ICachedResponse<bool>> Post<TData>(TData data, string extra = "", ICache<TData> cache = null)
            where TData : ICacheable, new()
        {
            // Only an exception reaches the catch. A false return with no exception is reported as
            // it is, and nothing is cached.
            try
            {
                bool response = await base.Post(data, extra);

                return new WebRepoCacheResult<bool>(response, true, false);
            }
            catch (Exception ex)
            {
                // Without a cache the failure cannot be queued, so the exception is returned
                // inside the result instead of being rethrown.
                if (cache == null)
                {
                    return new WebRepoCacheResult<bool>(false, false, false, ex);
                }

                // The extra text is stored with the entity because PostCache resends it as the
                // target, so a retry goes to the same endpoint the first attempt used.
                var cachedDto = new CachedEntity<TData>(data.Id, data, extra);
                
                cache.Push(cachedDto);
                return new WebRepoCacheResult<bool>(false, false, true);
            }
        }
        
        public async Task<IList<ICachedResponse<TData>>> PostCache<TData>(ICache<TData> cache, int? amount = null)
            where TData : ICacheable, new()
        {
            var response = new List<ICachedResponse<TData>>();

            // amount is passed through to CopyCache to limit the batch, and entries are removed
            // inside the loop as each one succeeds.
            foreach (var cachedDto in cache.CopyCache(amount))
            {
                // This loop has no try/catch. If a resend throws, the exception leaves the method,
                // the entries not yet tried stay cached, and the partial result list is lost.
                var successful = await base.Post(cachedDto.Entity, cachedDto.Extra);
                response.Add(new WebRepoCacheResult<TData>(cachedDto.Entity, successful, !successful));
                
                if (successful)
                {
                    // A failed entry stays in the cache and is flagged as still cached in its
                    // result, so the next flush tries it again.
                    cache.Remove(cachedDto.Id);
                }
            }

            return response;
        }
        
        
        
        /// <summary>
        /// Attempts to send the DTO straight to the API.
        /// If this fails, but the DTO can be cached, and a cache is provided -> the operation caches the DTO for a later retry.
        /// </summary>
        public async Task<ICachedResponse<T>> Post<T, TData>(TData data, string extra = "", ICache<TData> cache = null)
            where T : class, new()
            where TData : ICacheable, new()
        {
            try
            {
                var response = await base.Post<T>(data, extra);

                return new WebRepoCacheResult<T>(response, true, false);
            }
            catch (Exception ex)
            {
                if (cache == null)
                {
                    return new WebRepoCacheResult<T>(default(T), false, false, ex);
                }

                var cachedDto = new CachedEntity<TData>(data.Id, data, extra);
                
                cache.Push(cachedDto);
                return new WebRepoCacheResult<T>(default(T), false, true);
            }
        }
        
        public async Task<IList<ICachedResponse<T>>> PostCache<T, TData>(ICache<TData> cache, int? amount = null)
            where T : class, new()
            where TData : ICacheable, new()
        {
            var response = new List<ICachedResponse<T>>();

            foreach (var cachedDto in cache.CopyCache(amount))
            {
                var result = await base.Post<T>(cachedDto.Entity, cachedDto.Extra);
                // In this form a send fails either by throwing or by returning null. A null
                // response leaves the entity cached for the next flush.
                var successful = result != null;
                response.Add(new WebRepoCacheResult<T>(result, successful, !successful));

                if (successful)
                {
                    cache.Remove(cachedDto.Id);
                    this._logOuttputer.LogMessage($"Flushed entity '{cachedDto.Entity?.Id}' to '{cachedDto.Extra}'");
                }
            }

            return response;
        }
    }
}
