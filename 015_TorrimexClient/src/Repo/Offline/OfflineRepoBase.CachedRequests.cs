/*
 * Keeps a local queue of requests made while offline for one entity type, and later replays them
 * or resolves them. Each request is stored as a CachedRequest row holding the serialized DTO, its
 * assembly-qualified type name and the entity id. UploadMedia adds a row when the device is
 * offline or an online call fails for connectivity. SyncCachedRequests uses an internal lock and a
 * shared status and task field, so callers that arrive during a run await the same task. When
 * replay needs a decision, a three-way comparison of the queued update, the current entity and the
 * stored entity copy shows whether the queued DTO can be merged automatically;
 * ResolveCacheSyncError replays a resolved DTO and removes its row.
 */
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Model.Query;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo.Offline
{
    // Offline Repo's follow the Codes First approach where you create your context and model and a sqlite database will be created at run-time
    public abstract partial class OfflineRepoBase<TSummaryEntity, TDetailEntity> : IBaseOfflineRepo
                                                                    where TSummaryEntity : EntityDtoBase
                                                                    where TDetailEntity : TSummaryEntity
    {
        private async Task<IList<CachedRequest<TDetailEntity>>> GetCachedRequests(TorrimexClientContext context)
        {
            // Ordering by RequestTime returns the oldest queued request first.
            return await context.Set<CachedRequest<TDetailEntity>>().OrderBy(r => r.RequestTime).ToListAsync();
        }

        /// <summary>
        /// Opens and disposes its own context; the private overload lets callers that already hold
        /// a context delete within it.
        /// </summary>
        public async Task<DbOperationResult> DeleteCachedRequest(Guid id)
        {
            using (var context = new TorrimexClientContext(_dbConfig))
            {
                return await DeleteCachedRequest(context, id);
            }
        }

        private async Task<DbOperationResult> DeleteCachedRequest(TorrimexClientContext context, Guid id)
        {
            var requestToDelete = context.Set<CachedRequest<TDetailEntity>>().FirstOrDefault(r => r.Id == id);
            if (requestToDelete is not null)
            {
                context.Set<CachedRequest<TDetailEntity>>().Remove(requestToDelete);
                // A save that reports anything other than ChangesSaved maps to NoUpdatesFound,
                // while an unknown id gives NotFound without saving.
                return (await SaveChangesAsync(context, nameof(DeleteCachedRequest)) == DbOperationResult.ChangesSaved) ? DbOperationResult.DeleteSuccessful : DbOperationResult.NoUpdatesFound;
            }
            else
            {
                return DbOperationResult.NotFound;
            }
        }

        public async Task DeleteAllCachedRequests()
        {
            using (var context = new TorrimexClientContext(_dbConfig))
            {
                // Enumerating the set loads every cached request of this entity type into the
                // context, so all of them are marked for removal and go in one save.
                context.Set<CachedRequest<TDetailEntity>>().RemoveRange(context.Set<CachedRequest<TDetailEntity>>());
                await SaveChangesAsync(context, nameof(DeleteAllCachedRequests));
            }
        }

        /// <summary>
        /// The context is disposed before returning, so the entity comes back detached; the result
        /// is null when no row has this id.
        /// </summary>
        public CachedRequest<TDetailEntity> GetCachedRequest(Guid requestId)
        {
            using (var context = new TorrimexClientContext(_dbConfig))
            {
                return GetCachedRequest(context, requestId);
            }
        }

        private CachedRequest<TDetailEntity> GetCachedRequest(TorrimexClientContext context, Guid requestId)
        {
            return context.Set<CachedRequest<TDetailEntity>>().FirstOrDefault(r => r.Id == requestId);
        }

        /// <summary>
        /// Shifts the stored version number of every queued request for one entity by diff, then
        /// saves once; for example, diff 2 turns version 5 into 7, and a negative diff lowers it.
        /// </summary>
        private async Task ReversionCachedRequests(TorrimexClientContext context, Guid entityId, long diff)
        {
            await context.Set<CachedRequest<TDetailEntity>>().Where(x => x.EntityId == entityId).ForEachAsync(r =>
            {
                r.EntityVersionNo += diff;
            });

            await SaveChangesAsync(context, nameof(ReversionCachedRequests));
        }

        public async Task<SyncCacheResults> SyncCachedRequests()
        {
            // An offline call returns an empty result without taking the lock.
            if (!_isOnline)
            {
                return new SyncCacheResults();
            }

            // The lock only guards reading and setting the status and task fields; it is released
            // before the run is awaited.
            await _internalSyncLocker.WaitAsync();
           
            var runningSyncTask = _internalCachedRequestsSyncTask;
            // A run already in progress is joined, not duplicated: the caller awaits the stored
            // task and gets the same result.
            if (_syncStatus == OfflineRepoSyncStatus.CachedRequestsSyncing && runningSyncTask != null)
            {
                ReleaseInternalSyncLocker();
                return await runningSyncTask;
            }
            else if (_syncStatus == OfflineRepoSyncStatus.OfflineDataSyncing)
            {
                // While offline data is syncing, this call returns an empty result instead of
                // waiting.
                ReleaseInternalSyncLocker();
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} syncing Offline Data, cannot start Cached Requests sync yet", ErrorLevel.Information);
                return new SyncCacheResults();
            }

            try
            {
                _syncStatus = OfflineRepoSyncStatus.CachedRequestsSyncing;
                // The run starts on the thread pool and is stored so that later callers can join
                // it.
                _internalCachedRequestsSyncTask = Task.Run(async () =>
                {
                    return await InternalSyncCachedRequests();
                });
            }
            catch (Exception) 
            { 
                ReleaseInternalSyncLocker();
            }

            ReleaseInternalSyncLocker();
            var result = await _internalCachedRequestsSyncTask;
            // Clearing the task makes the next call pass the join check and start a fresh run; if
            // the result has errors, the status stays at CachedRequestsSyncing.
            _internalCachedRequestsSyncTask = null;

            if (!result.HasErrors)
            {
                _syncStatus = OfflineRepoSyncStatus.SyncComplete;
            }
            return result;
        }

        public List<PropertyUpdateComparison> GetCachedRequestConflicts(Guid requestId, object currentDetail)
        {
            var request = GetCachedRequest(requestId);
            // The queued DTO is rebuilt from its stored type name and compared with the caller's
            // current detail and with the stored EntityCopy, which serves as the original.
            var comparisons = GetPropertyUpdateComparisons(JsonConvert.DeserializeObject(request.RequestDto, Type.GetType(request.DtoTypeName)), currentDetail, JsonConvert.DeserializeObject<TDetailEntity>(request.EntityCopy));
            return comparisons;
        }

        /// <summary>
        /// Returns true with a DTO ready to replay only when no comparison conflicts; an exception
        /// inside the try is logged and reported as false with a null DTO.
        /// </summary>
        public bool TryResolveCachedRequestConflicts(Guid requestId, object currentDetail, out object resolveDto)
        {
            var request = GetCachedRequest(requestId);
            try
            {
                var comparisons = GetPropertyUpdateComparisons(JsonConvert.DeserializeObject(request.RequestDto, Type.GetType(request.DtoTypeName)), currentDetail, JsonConvert.DeserializeObject<TDetailEntity>(request.EntityCopy));
                if (comparisons.Any(p => PropertyUpdateComparisonHelpers.HasConflict(p)))
                {
                    resolveDto = null;
                    return false;
                }
                else
                {
                    // A fresh DTO is deserialized, and the merged values are written into that new
                    // object.
                    resolveDto = JsonConvert.DeserializeObject(request.RequestDto, Type.GetType(request.DtoTypeName));
                    // Each comparison that requires a merge copies its current value into the DTO.
                    var propToUpdate = comparisons.Where(p => PropertyUpdateComparisonHelpers.RequiresMerge(p));
                    foreach (var comp in propToUpdate)
                    {
                        UpdateRequestProperty(comp, ref resolveDto);
                    }
                    return true;
                }
            }
            catch(Exception ex)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} TryResolveCachedRequestConflicts error: RequestId: {requestId}", ErrorLevel.Error, ex);
            }

            resolveDto = null;
            return false;
        }

        /// <summary>
        /// Finds the target by the comparison's PropertyReference, either as a scalar property name
        /// or as an ExtendedPropertyId inside an enumerable property whose name contains
        /// extendedprop, ignoring case, and writes CurrentValue.Value there.
        /// </summary>
        private void UpdateRequestProperty(PropertyUpdateComparison propToUpdate, ref object resolveDto)
        {
            var properties = resolveDto.GetType().GetProperties();
            foreach (var property in properties)
            {
                if (!property.IsNonStringEnumerable())
                {
                    if (property.Name.Equals(propToUpdate.PropertyReference))
                    {
                        property.SetValue(resolveDto, propToUpdate.CurrentValue.Value);
                    }
                }
                else
                {
                    if (property.Name.ToLower().Contains("extendedprop"))
                    {
                        var propValues = (System.Collections.IEnumerable)property.GetValue(resolveDto);
                        foreach (var value in propValues)
                        {
                            var valueProps = value.GetType().GetProperties();
                            var extendedPropertyIdProp = valueProps.FirstOrDefault(p => p.Name == "ExtendedPropertyId");
                            var valueProp = valueProps.FirstOrDefault(p => p.Name == "Value");
                            if (extendedPropertyIdProp != null)
                            {
                                var extendedPropertyId = extendedPropertyIdProp.GetValue(value)?.ToString();
                                // ExtendedPropertyId is compared as text, the same form
                                // GetPropertyUpdateComparisons uses as the reference for extended
                                // properties; an element without a Value property is left
                                // unchanged.
                                if (extendedPropertyId?.Equals(propToUpdate.PropertyReference) == true)
                                {
                                    valueProp?.SetValue(value, propToUpdate.CurrentValue.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replays a queued request with a DTO resolved by the user, inside one context, and
        /// deletes the row when the replay succeeds.
        /// </summary>
        public async Task<SyncCacheRequestResult<TDetailEntity>> ResolveCacheSyncError(Guid requestId, object resolveDto)
        {
            var resolveRequestResult = new SyncCacheRequestResult<TDetailEntity>();
            try
            {
                using (var context = new TorrimexClientContext(_dbConfig))
                {
                    var request = GetCachedRequest(context, requestId);
                    try
                    {
                        resolveRequestResult = await HandleSyncCacheRequest(request, resolveDto);
                    }
                    catch (Exception e)
                    {
                        _logService.LogMessage($"{typeof(TSummaryEntity).Name}: Error syncing resolved cahed request: {request.Id}", ErrorLevel.Error, e);
                        // A WebRepoException marks the result successful, so the row is deleted
                        // instead of staying queued; other exceptions leave the freshly created
                        // result unchanged.
                        if (e is WebRepoException)
                        {
                            resolveRequestResult.Success = true;
                            _logService.LogMessage($"{typeof(TSummaryEntity).Name}: Swallowing resolved cahed request: {JsonConvert.SerializeObject(request)}", ErrorLevel.Error);
                        }
                    }

                    if (resolveRequestResult.Success)
                    {
                        // Deletion reuses the same context that loaded the request.
                        await DeleteCachedRequest(context, requestId);
                    }
                }
            }
            catch(Exception ex)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name}: ResolveCacheSyncError error: {requestId}", ErrorLevel.Error, ex);
            }

            return resolveRequestResult;
        }

        /// <summary>
        /// Replays the three media request types handled here; an unrecognized type returns null,
        /// not a result object, so callers get null rather than a failed result.
        /// </summary>
        private async Task<SyncCacheRequestResult<TDetailEntity>> BaseHandleSyncCacheRequest(CachedRequest<TDetailEntity> request, object resolveDto = null)
        {
            SyncCacheRequestResult<TDetailEntity> result = new SyncCacheRequestResult<TDetailEntity>();
            TDetailEntity detailResult = null;
            bool boolResult = false;

            switch (request.RequestType.ToBaseRequestType())
            {
                case BaseCacheRequestTypes.UploadMedia:
                    result.RequestType = SyncCacheRequestType.Update;
                    CachedUploadMediaDto cachedUploadMediaDto;
                    // A resolved DTO replaces the stored JSON and must be a CachedUploadMediaDto,
                    // or the cast throws before the try below.
                    if (resolveDto is null)
                    {
                        cachedUploadMediaDto = JsonConvert.DeserializeObject<CachedUploadMediaDto>(request.RequestDto);
                    }
                    else
                    {
                        cachedUploadMediaDto = (CachedUploadMediaDto)resolveDto;
                    }
                    try
                    {
                        using (var fs = File.OpenRead(cachedUploadMediaDto.FullFilePath))
                        {
                            boolResult = await UploadMedia(fs, cachedUploadMediaDto.FullFilePath, cachedUploadMediaDto, false);
                        }

                        // The local file is deleted only after a successful upload and after the
                        // stream has been closed; a failed delete is ignored and does not change
                        // the result.
                        if (boolResult && !string.IsNullOrEmpty(cachedUploadMediaDto.FullFilePath))
                        {
                            try
                            {
                                File.Delete(cachedUploadMediaDto.FullFilePath);
                            }
                            catch { }
                        }
                    }
                    catch(Exception ex)
                    {
                        // Any failure, including a missing file, is logged as a warning and counts
                        // as an unsuccessful replay.
                        _logService.LogMessage($"Error syncing cached request => {request.RequestType.ToBaseRequestType()}", ErrorLevel.Warning, ex);
                        boolResult = false;
                    }
                    break;
                case BaseCacheRequestTypes.DeleteMedia:
                    result.RequestType = SyncCacheRequestType.Delete;

                    CachedMediaUpdateDto cachedMediaDeleteDto;
                    if (resolveDto is null)
                    {
                        cachedMediaDeleteDto = JsonConvert.DeserializeObject<CachedMediaUpdateDto>(request.RequestDto);
                    }
                    else
                    {
                        cachedMediaDeleteDto = (CachedMediaUpdateDto)resolveDto;
                    }
                    try
                    {
                        // A null detail counts as failure, the same as an exception.
                        detailResult = await DeleteMedia(cachedMediaDeleteDto.EntityId, cachedMediaDeleteDto.MediaId, false);
                    }
                    catch(Exception ex)
                    {
                        _logService.LogMessage($"Error syncing cached request => {request.RequestType.ToBaseRequestType()}", ErrorLevel.Warning, ex);
                        detailResult = null;
                    }
                    break;
                case BaseCacheRequestTypes.MakePrimaryImage:
                    result.RequestType = SyncCacheRequestType.Update;

                    CachedMediaUpdateDto mediaUpdateDto;
                    if (resolveDto is null)
                    {
                        mediaUpdateDto = JsonConvert.DeserializeObject<CachedMediaUpdateDto>(request.RequestDto);
                    }
                    else
                    {
                        mediaUpdateDto = (CachedMediaUpdateDto)resolveDto;
                    }
                    try
                    {
                        detailResult = await MakePrimaryImage(mediaUpdateDto.EntityId, mediaUpdateDto.MediaId, false);
                    }
                    catch(Exception ex)
                    {
                        _logService.LogMessage($"Error syncing cached request => {request.RequestType.ToBaseRequestType()}", ErrorLevel.Warning, ex);
                        detailResult = null;
                    }
                    break;
                default:
                    return null;
            }

            // Uploads report success through boolResult and leave ResultDto null; delete and
            // primary-image requests report success through the returned detail.
            if (detailResult != null || boolResult)
            {
                result.Success = true;
                result.ResultDto = detailResult;
            }

            return result;
        }

        #region Media Uploaders
        /// <summary>
        /// Sends the upload straight to the repo when online. When the device is offline, or the
        /// online call fails for connectivity, the upload is queued instead and true is returned,
        /// as long as addToCache allows it.
        /// </summary>
        protected async Task<bool> UploadMedia(IUploadMediaRepo<TDetailEntity> repo, Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true)
        {
           bool checkConnectivity = false;
            try
            {
                if (_isOnline)
                {
                    return await repo.UploadMedia(inputStream, fullFilePath, mediaDto);
                }
            }
            catch (Exception ex)
            {
                // A connectivity failure triggers an online check and falls through to caching;
                // any other exception is rethrown.
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    checkConnectivity = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw;
                }
            }

            // With addToCache false, an offline or connectivity-failed call returns false without
            // queueing anything.
            if ((addToCache) && (!_isOnline || checkConnectivity))
            {
                // We need to make a copy of the inputStream incase it stop being available (eg image temp file removed) before attempting resync to cloud (not sure this can happen but safer to copy)
                if (!string.IsNullOrEmpty(_dbConfig.CachedMediaFilePath))
                {
                    try
                    {
                        // The copy keeps the original file name; if copying fails, for example
                        // because that name already exists in the cache folder, the queued request
                        // keeps the original path.
                        string cachedMediaFilePath = Path.Combine(_dbConfig.CachedMediaFilePath, Path.GetFileName(fullFilePath));
                        File.Copy(fullFilePath,cachedMediaFilePath );
                        fullFilePath = cachedMediaFilePath;
                    }
                    catch
                    {
                    }
                }

                var cacheMediaUpload = new CachedUploadMediaDto(fullFilePath, mediaDto);

                // DtoTypeName stores the assembly-qualified name that Type.GetType needs later to
                // rebuild the DTO, and EntityId is the media owner's id.
                var requestToCache = new CachedRequest<TDetailEntity>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = BaseCacheRequestTypes.UploadMedia.AsString(),
                    RequestDto = JsonConvert.SerializeObject(cacheMediaUpload),
                    EntityId = mediaDto.OwnerId,
                    DtoTypeName = cacheMediaUpload.GetType().AssemblyQualifiedName
                };
                await CacheRequest(requestToCache);

                // True here means the upload was queued, not that it was uploaded.
                return true;
            }

            return false;
        }

        #endregion



        /// <summary>
        /// Builds one comparison for each scalar property of the update DTO except Id, and one for
        /// each extended-property element; for scalars, a property missing from the current or
        /// original object gives a null value.
        /// </summary>
        private List<PropertyUpdateComparison> GetPropertyUpdateComparisons(object updateDto, object currDto, object origDto)
        {
            var comparisons = new List<PropertyUpdateComparison>();
            var updateDtoProps = updateDto.GetType().GetProperties();
            var currDtoProps = currDto.GetType().GetProperties();
            var origDtoProps = origDto.GetType().GetProperties();

            foreach (var property in updateDtoProps)
            {
                // Enumerable properties are compared only when their name contains extendedprop,
                // ignoring case; all others are skipped.
                if (!property.IsNonStringEnumerable())
                {
                    if (property.Name != "Id")
                    {
                        var updateVal = (object)property.GetValue(updateDto);
                        var currDtoProp = currDtoProps.FirstOrDefault(p => p.Name == property.Name);
                        var currVal = currDtoProp?.GetValue(currDto);
                        var origDtoProp = origDtoProps.FirstOrDefault(p => p.Name == property.Name);
                        var origVal = origDtoProp?.GetValue(origDto);

                        //add comparison
                        comparisons.Add(
                                        new PropertyUpdateComparison(
                                                                    property.Name,
                                                                    property.Name,
                                                                    new PropertyUpdateComparisonValue(
                                                                               origVal?.ToString(), //OriginalValue
                                                                                origVal?.ToString() //Value
                                                                                ),
                                                                    new PropertyUpdateComparisonValue(
                                                                                currVal?.ToString(), //OriginalValue
                                                                                currVal?.ToString() //Value
                                                                                ),
                                                                    new PropertyUpdateComparisonValue(
                                                                                updateVal?.ToString(), //OriginalValue
                                                                                updateVal?.ToString() //Value
                                                                                )
                                        ));
                    }
                }
                else
                {
                    if (property.Name.ToLower().Contains("extendedprop"))
                    {
                        // The current and original collections are cast to IEnumerable<object>, so
                        // their elements can be searched with LINQ.
                        var updatePropValues = (System.Collections.IEnumerable)property.GetValue(updateDto);
                        var currDtoProp = currDtoProps.FirstOrDefault(p => p.Name == property.Name);
                        var currPropValues = (IEnumerable<object>)currDtoProp?.GetValue(currDto);
                        var origDtoProp = origDtoProps.FirstOrDefault(p => p.Name == property.Name);
                        var origPropValues = (IEnumerable<object>)origDtoProp?.GetValue(origDto);

                        foreach (var updateValue in updatePropValues)
                        {
                            string name = "";
                            #region get ext prop name,desc and type
                            var updateValueProps = updateValue.GetType().GetProperties();
                            var extendedPropertyIdProp = updateValueProps.FirstOrDefault(p => p.Name.Contains("ExtendedPropertyId"));
                            // Elements are matched across the update, current and original
                            // collections by the text of ExtendedPropertyId.
                            var extendedPropertyId = extendedPropertyIdProp?.GetValue(updateValue).ToString();
                            // Each element's ExtendedPropertyId is compared as text. An extended
                            // property missing from the current entity leaves currVal null and
                            // currValProps empty.
                            var currVal = currPropValues.FirstOrDefault(e => e.GetType().GetProperties().FirstOrDefault(p => p.Name == "ExtendedPropertyId").GetValue(e).ToString() == extendedPropertyId);
                            var currValProps = currVal?.GetType().GetProperties() ?? new PropertyInfo[0];
                            // The display name and data type come from the current element, each
                            // taken from the first property whose name contains name or datatype,
                            // ignoring case.
                            var extendedPropertyNameProp = currValProps.FirstOrDefault(p => p.Name.ToLower().Contains("name"));
                            name = extendedPropertyNameProp?.GetValue(currVal).ToString();

                            var extendedPropertyTypeProp = currValProps.FirstOrDefault(p => p.Name.ToLower().Contains("datatype"));
                            TemplateDataTypes dataType = TemplateDataTypes.Text;
                            // The parsed data type is passed to the value helpers for all three
                            // sides of the comparison.
                            _ = Enum.TryParse(extendedPropertyTypeProp?.GetValue(currVal).ToString(), out dataType);

                            var origVal = origPropValues.FirstOrDefault(e => e.GetType().GetProperties().FirstOrDefault(p => p.Name == "ExtendedPropertyId").GetValue(e).ToString() == extendedPropertyId);
                            var origValProps = origVal?.GetType().GetProperties() ?? new PropertyInfo[0];
                            #endregion

                            // For extended properties, the first argument is the display name and
                            // the second is the ExtendedPropertyId text, which is the key
                            // UpdateRequestProperty later matches against.
                            comparisons.Add(
                                        new PropertyUpdateComparison(
                                                                    name,
                                                                    extendedPropertyId,
                                                                    GetPropertyValue(dataType, origValProps, origVal),
                                                                    GetPropertyValue(dataType, currValProps, currVal),
                                                                    GetWriteDtoPropertyValue(dataType, updateValueProps, updateValue)
                                        ));

                        }
                    }

                }
            }
            return comparisons;
        }

    }
}
