/*
 * Handles primary-image changes and media deletes for offline-capable repositories. When online,
 * the remote repo performs the change and the returned entity is written to the local database.
 * When offline, or when the call fails with a connectivity exception, the change is instead
 * serialized as a CachedMediaUpdateDto inside a CachedRequest and queued. The locally stored
 * entity is then returned. The helper DTOs carry the queued data, and the extension methods turn
 * the request-type enum into a string and back for storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Repo.Cache;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Repo.Offline
{
    public abstract partial class OfflineRepoBase<TSummaryEntity, TDetailEntity> : IBaseOfflineRepo where TSummaryEntity : EntityDtoBase where TDetailEntity : TSummaryEntity
    {
        /// <summary>
        /// Returns one of three outcomes. HandledOnline carries the server's entity, HandledOffline
        /// carries the local copy after queuing, and Error carries null. Error is returned only
        /// when the request could not be sent online and addToCache is false. Any exception that is
        /// not a connectivity exception propagates to the caller.
        /// </summary>
        public async Task<OfflineRepoBaseResult<TDetailEntity>> BaseHandleMakePrimaryImageRequest(Guid entityId, IUploadMediaRepo<TDetailEntity> repo,
            Guid mediaId, bool addToCache)
        {
            var doOfflineInsert = false;

            if (_isOnline)
            {
                try
                {
                    var entity = await repo.MakePrimaryImage(entityId, mediaId);

                    using (var context = GetContext())
                    {
                        // The server result is saved locally right away, so later local reads
                        // already show the new primary image.
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, entity);
                    }

                    return new OfflineRepoBaseResult<TDetailEntity>(OfflineBaseHandleMethod.HandledOnline, entity);
                }
                catch (Exception e)
                {
                    // A connectivity failure is treated like being offline: the request falls
                    // through to the queuing branch below, and the connectivity service is asked
                    // to queue an online check.
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        doOfflineInsert = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else throw e;
                }
            }

            // if we get a connectivity exception or no connection
            // then do offline insert and return offline result
            if (addToCache && (!_isOnline || doOfflineInsert))
            {
                // Only the two ids are stored, which is enough to replay the change later.
                var cachedUpdate = new CachedMediaUpdateDto(entityId, mediaId);

                // RequestType is stored as the enum's name via AsString, which ToBaseRequestType
                // can parse back. The DTO's assembly-qualified type name is recorded next to its
                // JSON.
                var cachedRequest = new CachedRequest<TDetailEntity>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = BaseCacheRequestTypes.MakePrimaryImage.AsString(),
                    RequestDto = JsonConvert.SerializeObject(cachedUpdate),
                    EntityId = cachedUpdate.EntityId,
                    DtoTypeName = cachedUpdate.GetType().AssemblyQualifiedName
                };
                await CacheRequest(cachedRequest);

                //We still need to return an entity for primary media changes
                //So get it from the local db
                using (var context = GetContext())
                {
                    // The returned entity is the local copy. It does not yet reflect the queued
                    // primary-image change.
                    var localEntity = await GetLocalDetailByAsync(context, x => x.Id == entityId, false);
                    return new OfflineRepoBaseResult<TDetailEntity>(OfflineBaseHandleMethod.HandledOffline, localEntity);
                }
            }

            return new OfflineRepoBaseResult<TDetailEntity>(OfflineBaseHandleMethod.Error, null);
        }

        /// <summary>
        /// Deletes the media through the repo when online, or queues the delete (see
        /// BaseHandleDeleteMediaRequest).
        /// </summary>
        protected Task<OfflineRepoBaseResult<TDetailEntity>> DeleteMedia(IUploadMediaRepo<TDetailEntity> repo, Guid entityId,
            Guid mediaId, bool addToCache = true) => BaseHandleDeleteMediaRequest(entityId, repo, mediaId, addToCache);

        /// <summary>
        /// Makes the media the primary image through the repo when online, or queues the change
        /// (see BaseHandleMakePrimaryImageRequest).
        /// </summary>
        protected Task<OfflineRepoBaseResult<TDetailEntity>> MakePrimaryImage(IUploadMediaRepo<TDetailEntity> repo, Guid entityId,
            Guid mediaId, bool addToCache = true) => BaseHandleMakePrimaryImageRequest(entityId, repo, mediaId, addToCache);
    }

    public class OfflineRepoBaseResult<T> where T : class
    {
        public T ResultDto { get; set; }

        public OfflineBaseHandleMethod HandleMethod { get; set; }

        public OfflineRepoBaseResult(OfflineBaseHandleMethod handleMethod, T result)
        {
            HandleMethod = handleMethod;
            ResultDto = result;
        }
    }

    public class CachedUploadMediaDto : UploadMediaDto
    {
        /// <summary>
        /// The fullpath of the image file "img/12345678-9abc-def0-1234-56789abcdef0.jpg"
        /// Relative to LocalInternalStorage folder, and includes the file name + extension
        /// </summary>
        public string FullFilePath { get; set; }
        
        /// <summary>
        /// Copies values from dto through reflection. DeclaredProperties yields only properties
        /// declared on UploadMediaDto itself, not those from its base types. Each one is matched by
        /// name against CachedUploadMediaDto's properties, and names with no match are skipped. If
        /// dto is null, only FullFilePath is set.
        /// </summary>
        public CachedUploadMediaDto(string fullFilePath, UploadMediaDto dto)
        {
            FullFilePath = fullFilePath;

            if (dto == null) return;

            //Copy ALL the property values from the baseDto (or inherited classes)
            var baseType = typeof(UploadMediaDto);
            var baseProperties = baseType.GetTypeInfo().DeclaredProperties;
            var clsType = typeof(CachedUploadMediaDto);
            var clsProperties = clsType.GetTypeInfo().GetAllDeclaredProperties();

            foreach (var baseProperty in baseProperties)
            {
                var targetProperty = clsProperties.FirstOrDefault(p => p.Name == baseProperty.Name);
                if (targetProperty == null) continue;

                var baseVal = baseProperty.GetValue(dto);
                targetProperty.SetValue(this, baseVal);
            }
        }
    }

    /// <summary>
    /// Serialized to JSON as the RequestDto of a queued media request.
    /// </summary>
    public class CachedMediaUpdateDto
    {
        public Guid EntityId { get; set; }

        public Guid MediaId { get; set; }

        public CachedMediaUpdateDto(Guid entityId, Guid mediaId)
        {
            EntityId = entityId;
            MediaId = mediaId;
        }
    }

    public static class OfflineBaseRepoExtensions
    {
        /// <summary>
        /// Uses the member's name, for example MakePrimaryImage, so the stored string round-trips
        /// through ToBaseRequestType.
        /// </summary>
        public static string AsString(this BaseCacheRequestTypes type) => type.ToString();

        /// <summary>
        /// Any string that does not parse, including null, maps to Invalid instead of throwing.
        /// </summary>
        public static BaseCacheRequestTypes ToBaseRequestType(this string str)
        {
            if (Enum.TryParse(str, out BaseCacheRequestTypes outVal))
                return outVal;

            return BaseCacheRequestTypes.Invalid;
        }
    }
}
