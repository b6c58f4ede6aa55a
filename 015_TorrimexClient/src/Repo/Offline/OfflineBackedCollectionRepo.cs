/*
 * Keeps a local Entity Framework copy of collections in step with the server, and serves
 * collection reads and writes whether or not the server can be reached. While _isOnline holds,
 * each public call goes to the server and writes the result into the local store. On a
 * connectivity failure it queues an online check, then falls back to the local store for reads or
 * to a cached request for writes; HandleSyncCacheRequest later replays those requests with
 * addToCache false. InternalDataSyncTask pages changed collections from the server into a capped
 * pool of SyncChunk or DeleteChunk workers, each with its own context, removes server-side
 * deletions, and then stamps the sync record with the run's start time. UpdateExtProps, reached
 * from AddFromDetail and UpdateFromDetail, points each reference extended property at one stored
 * summary row per id.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Context;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Helpers;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Users;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Common.Utilities;
using LinqToQuerystring.NETStandard;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Collections;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo.Offline
{
    /// <summary>
    /// The generic arguments pair the summary type used for paged server queries with the detail
    /// type kept locally. The overrides below supply the collection-specific server calls, merge
    /// rules and delete cascade used by the sync code in this class and its base.
    /// </summary>
    public class OfflineBackedCollectionRepo : OfflineRepoBase<CollectionSummaryDto, CollectionDetailDto>, IOfflineBackedCollectionRepo
    {
        /// <summary>
        /// Upper bound on SyncChunk or DeleteChunk tasks running at once inside
        /// InternalDataSyncTask. When seven are running, the next page waits until one of them
        /// finishes.
        /// </summary>
        private int _maxSyncWorkers = 7;
        /// <summary>
        /// In-flight worker tasks for the current sync pass. InternalDataSyncTask adds to it and
        /// removes from it, clears it between the update and completes passes, and empties it again
        /// in its finally block.
        /// </summary>
        private ConcurrentList<Task> _syncWorkers = new ConcurrentList<Task>();
        private ICollectionRepo _collectionRepo;
        private IOfflineBackedTemplateRepo _offlineTemplateRepo;
        private IOfflineBackedItemRepo _offlineItemRepo;
        private IOfflineBackedPersonRepo _offlinePersonRepo;
        private IOfflineBackedPlaceRepo _offlinePlaceRepo;
        private IPermissionService _permissionService;
        private IOfflineDbConfig _dbConfig;

        /// <summary>
        /// Members used in this class but not declared here, such as _isOnline,
        /// _onlineConnectivityService, _logService, _syncStatus, GetContext and the SaveChanges
        /// helpers, come from the base class that receives the logging, config, connectivity and
        /// transfer services.
        /// </summary>
        public OfflineBackedCollectionRepo(ILogService logService,
            IOfflineDbConfig dbConfig,
            IPermissionService permissionService,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            ICollectionRepo collectionRepo,
            IOfflineBackedTemplateRepo offlineTemplateRepo,
            IOfflineBackedItemRepo offlineItemRepo,
            IOfflineBackedPersonRepo offlinePersonRepo,
            IOfflineBackedPlaceRepo offlinePlaceRepo,
            IAuthorisedHttpTransferConfigService authorisedHttpTransfer) : base(logService, dbConfig, onlineConnectivityService, authorisedHttpTransfer)
        {
            _collectionRepo = collectionRepo;
            _offlineTemplateRepo = offlineTemplateRepo;
            _offlineItemRepo = offlineItemRepo;
            _offlinePersonRepo = offlinePersonRepo;
            _offlinePlaceRepo = offlinePlaceRepo;
            _permissionService = permissionService;
            _dbConfig = dbConfig;
            // Makes SyncChunk fetch full details instead of merging summaries, so extended
            // properties and their references are downloaded during sync as well.
            _syncDetailEntities = true;
        }

        #region Online Data Access Helpers

        /// <summary>
        /// Fetches full details for a set of ids in one server call; SyncChunk uses it to turn a
        /// page of summaries into details. Unlike GetById it has no connectivity handling, so a
        /// network failure propagates into SyncChunk, which logs and rethrows it, failing the sync
        /// run.
        /// </summary>
        public override async Task<List<CollectionDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids)
        {
            var dto = new GetDetailedCollectionsDto { CollectionsIds = ids.ToList() };
            return await _collectionRepo.GetDetailedCollections(dto);
        }

        /// <summary>
        /// Server-only lookup. A connectivity failure queues an online check and yields null, so a
        /// null result can mean either unreachable or not found; any other exception goes to the
        /// caller.
        /// </summary>
        public override async Task<CollectionDetailDto> GetById(Guid id)
        {
            try
            {
                var item = await _collectionRepo.GetCollectionById(id);
                return item;
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Server-only page query with the same rule as GetById: null after a connectivity failure,
        /// rethrow for anything else.
        /// </summary>
        public override async Task<PageResult<CollectionSummaryDto>> Query(IRestQuery<CollectionSummaryDto> query)
        {
            try
            {
                var response = await _collectionRepo.QueryCollections(query.AsRestQuery());
                return response;
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }
                else
                {
                    throw ex;
                }
            }
        }


        #endregion

        #region Sync Helpers

        /// <summary>
        /// Merges a summary into an existing local detail only when the version numbers differ. A
        /// null current or equal versions returns false and leaves current unchanged.
        /// PerformSummarySync skips entries whose local version is higher before calling this, so a
        /// mismatch here means the server copy is newer.
        /// </summary>
        public override bool UpdateFromSummary(ref CollectionDetailDto current, CollectionSummaryDto update)
        {
            //CollectionSummaryDto has less info than a detail, if they are not equal then the detail
            //is out of sync, so grab the whole thing only if there is a mismatch
            if (current != null && current.EntityVersionNo != update.EntityVersionNo)
            {
                current.UpdateFromSummary(update);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a detail with only the summary fields filled. PerformSummarySync adds it when a
        /// collection is not yet stored locally.
        /// </summary>
        public override CollectionDetailDto NewFromSummary(CollectionSummaryDto update)
        {
            CollectionDetailDto newDetailEntity = new CollectionDetailDto();
            newDetailEntity.UpdateFromSummary(update);
            return newDetailEntity;
        }

        /// <summary>
        /// Always reports true. Its only work is resolving the reference extended properties of a
        /// new detail against the local store before PerformDetailSync adds it.
        /// </summary>
        public override bool AddFromDetail(TorrimexClientContext context, ref CollectionDetailDto current)
        {
            UpdateExtProps(context, ref current);

            return true;
        }

        /// <summary>
        /// Points each reference extended property at a row stored locally, so that context tracks
        /// one instance per referenced id. For each reference it tries three sources in order: a
        /// summary row already in context, refreshed from the incoming object; a summary built from
        /// the local detail row of that id and saved through a separate context; or the incoming
        /// object itself, saved through a separate context. Exceptions in the second and third
        /// paths are swallowed.
        /// </summary>
        private void UpdateExtProps(TorrimexClientContext context, ref CollectionDetailDto current)
        {
            for (int i = 0; i < current.CollectionExtendedPropertyList.Count; i++)
            {
                var prop = current.CollectionExtendedPropertyList[i];
                // Only these four data types carry a navigation summary (Picker for items, Person,
                // Place, CollectionPicker). Every other data type, such as text, number or option
                // values, is left untouched.
                if (prop.ExtendedPropertyDataType != TemplateDataTypes.Picker
                    && prop.ExtendedPropertyDataType != TemplateDataTypes.Person
                    && prop.ExtendedPropertyDataType != TemplateDataTypes.Place
                    && prop.ExtendedPropertyDataType != TemplateDataTypes.CollectionPicker)
                    continue;

                switch (prop.ExtendedPropertyDataType)
                {
                    // Picker properties reference an item through prop.Item, the summary that
                    // arrived with the detail. Without an attached summary there is nothing to
                    // resolve, and the property is left as it is.
                    case TemplateDataTypes.Picker:
                        if (prop.Item != null)
                        {
                            // prop.Value must hold the referenced id as a Guid string. Any other
                            // text makes the Guid constructor throw, and the exception propagates
                            // out of UpdateExtProps to the caller's own handler.
                            Guid newId = new Guid(prop.Value);
                            // First choice: a summary row already in the local store. Its fields
                            // are refreshed from the incoming summary, and the property is then
                            // pointed at that tracked row in place of the incoming object.
                            var lookupItem = context.Set<CItemSummaryDto>().FirstOrDefault(e => e.Id == newId);
                            if (lookupItem != null)
                            {
                                lookupItem.UpdateFromSummary(prop.Item, true);
                                prop.Item = lookupItem;
                            }
                            else
                            {
                                // Second choice: the item exists locally only as a full detail
                                // row, so a summary is built from it by casting the detail to its
                                // summary type.
                                var oldItem = context.Set<ItemDetailDto>().FirstOrDefault(e => e.Id == newId);
                                if (oldItem != null)
                                {
                                    // Repopulate from local DB.
                                    CItemSummaryDto item;
                                    try
                                    {
                                        // The new summary is committed through its own short-lived
                                        // context, apart from context. Context still holds the
                                        // collection being merged, and the caller saves that
                                        // separately later.
                                        using (var tempContext = GetContext())
                                        {
                                            item = new CItemSummaryDto((ItemSummaryDto)oldItem);
                                            tempContext.Set<CItemSummaryDto>().Add(item);
                                            // If the insert is reported as failed, the same object
                                            // is retried as an update on the same temporary
                                            // context. Only the Picker branch has this second
                                            // attempt; the other three types save once.
                                            if (SaveChanges(tempContext, "Add CItemSummaryDto") == DbOperationResult.OperationFailed)
                                            {
                                                // Try update (finicky)
                                                tempContext.Set<CItemSummaryDto>().Update(item);
                                                SaveChanges(tempContext, "Add CItemSummaryDto");
                                            }
                                        }
                                    }
                                    catch { }


                                    //Try again from localDb
                                    var dbItem = context.Set<CItemSummaryDto>().FirstOrDefault(e => e.Id == newId);
                                    // Re-reading through context picks up the row the temporary
                                    // context committed. If every attempt failed, the lookup
                                    // returns null and prop.Item keeps the incoming object.
                                    if (dbItem != null)
                                    {
                                        prop.Item = dbItem;
                                    }
                                }
                                else
                                {
                                    // It doesn't exist in my DB at all, let's add it
                                    try
                                    {
                                        // Third choice: no local row of either kind exists, so the
                                        // incoming summary object itself is stored.
                                        using (var tempContext = GetContext())
                                        {
                                            tempContext.Set<CItemSummaryDto>().Add(prop.Item);
                                            SaveChanges(tempContext, "Add CItemSummaryDto");
                                        }
                                        // After the separate save, the instance's DbState is set
                                        // to Untracked. prop.Item keeps pointing at this same
                                        // instance, not at a row loaded through context.
                                        prop.Item.DbState = TrackingState.Untracked;
                                    }
                                    catch { }
                                }
                            }
                        }
                        break;

                    // Place follows the Picker pattern against place summaries and place detail
                    // rows, with a single save attempt in the detail-row path.
                    case TemplateDataTypes.Place:
                        if (prop.Place != null)
                        {
                            Guid newId = new Guid(prop.Value);
                            var lookupItem = context.Set<CPlaceSummaryDto>().FirstOrDefault(e => e.Id == newId);
                            if (lookupItem != null)
                            {
                                lookupItem.UpdateFromSummary(prop.Place, true);
                                prop.Place = lookupItem;
                            }
                            else
                            {
                                var oldItem = context.Set<PlaceDetailDto>().FirstOrDefault(e => e.Id == newId);
                                if (oldItem != null)
                                {
                                    // Repopulate from local DB.
                                    CPlaceSummaryDto item;
                                    try
                                    {
                                        using (var tempContext = GetContext())
                                        {
                                            item = new CPlaceSummaryDto((PlaceSummaryDto)oldItem);
                                            tempContext.Set<CPlaceSummaryDto>().Add(item);
                                            SaveChanges(tempContext, "Add CPlaceSummaryDto");
                                        }
                                    }
                                    catch { }
                                    //Try again from localDb
                                    var dbItem = context.Set<CPlaceSummaryDto>().FirstOrDefault(e => e.Id == newId);
                                    if (dbItem != null)
                                    {
                                        prop.Place = dbItem;
                                    }
                                }
                                else
                                {
                                    // It doesn't exist in my DB at all, let's add it
                                    try
                                    {
                                        using (var tempContext = GetContext())
                                        {
                                            tempContext.Set<CPlaceSummaryDto>().Add(prop.Place);
                                            SaveChanges(tempContext, "Add CPlaceSummaryDto");
                                        }
                                        prop.Place.DbState = TrackingState.Untracked;
                                    }
                                    catch { }
                                }
                            }
                        }

                        break;

                    // Person follows the same three-step resolution against person summaries and
                    // person detail rows.
                    case TemplateDataTypes.Person:
                        if (prop.Person != null)
                        {
                            Guid newId = new Guid(prop.Value);
                            var lookupItem = context.Set<CPersonSummaryDto>().FirstOrDefault(e => e.Id == newId);
                            if (lookupItem != null)
                            {
                                lookupItem.UpdateFromSummary(prop.Person, true);
                                prop.Person = lookupItem;
                            }
                            else
                            {
                                var oldItem = context.Set<PersonDetailDto>().FirstOrDefault(e => e.Id == newId);
                                if (oldItem != null)
                                {
                                    // Repopulate from local DB.
                                    CPersonSummaryDto item;
                                    try
                                    {
                                        using (var tempContext = GetContext())
                                        {
                                            item = new CPersonSummaryDto((PersonSummaryDto)oldItem);
                                            tempContext.Set<CPersonSummaryDto>().Add(item);
                                            SaveChanges(tempContext, "Add CPersonSummaryDto");
                                        }
                                    }
                                    catch { }

                                    //Try again from localDb
                                    var dbItem = context.Set<CPersonSummaryDto>().FirstOrDefault(e => e.Id == newId);
                                    if (dbItem != null)
                                    {
                                        prop.Person = dbItem;
                                    }
                                }
                                else
                                {
                                    // It doesn't exist in my DB at all, let's add it
                                    try
                                    {
                                        using (var tempContext = GetContext())
                                        {
                                            tempContext.Set<CPersonSummaryDto>().Add(prop.Person);
                                            SaveChanges(tempContext, "Add CPersonSummaryDto");
                                        }
                                        prop.Person.DbState = TrackingState.Untracked;
                                    }
                                    catch { }
                                }
                            }
                        }

                        break;

                    // CollectionPicker references another collection. Its detail-row lookup reads
                    // this repository's own CollectionDetailDto set, so a collection that is
                    // stored locally can supply the summary for a reference to it.
                    case TemplateDataTypes.CollectionPicker:
                        if (prop.Collection != null)
                        {
                            Guid newId = new Guid(prop.Value);
                            var lookupItem = context.Set<CCollectionSummaryDto>().FirstOrDefault(e => e.Id == newId);
                            if (lookupItem != null)
                            {
                                lookupItem.UpdateFromSummary(prop.Collection, true);
                                prop.Collection = lookupItem;
                            }
                            else
                            {
                                var oldItem = context.Set<CollectionDetailDto>().FirstOrDefault(e => e.Id == newId);
                                if (oldItem != null)
                                {
                                    // Repopulate from local DB.
                                    CCollectionSummaryDto item;
                                    try
                                    {
                                        using (var tempContext = GetContext())
                                        {
                                            item = new CCollectionSummaryDto((CollectionSummaryDto)oldItem);
                                            tempContext.Set<CCollectionSummaryDto>().Add(item);
                                            SaveChanges(tempContext, "Add CCollectionSummaryDto");
                                        }
                                    }
                                    catch { }
                                    //Try again from localDb
                                    var dbItem = context.Set<CCollectionSummaryDto>().FirstOrDefault(e => e.Id == newId);
                                    if (dbItem != null)
                                    {
                                        prop.Collection = dbItem;
                                    }
                                }
                                else
                                {
                                    // It doesn't exist in my DB at all, let's add it
                                    try
                                    {
                                        using (var tempContext = GetContext())
                                        {
                                            tempContext.Set<CCollectionSummaryDto>().Add(prop.Collection);
                                            SaveChanges(tempContext, "Add CCollectionSummaryDto");
                                        }
                                        prop.Collection.DbState = TrackingState.Untracked;
                                    }
                                    catch { }
                                }
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Applies a server detail to the local copy when the server version is equal or newer; an
        /// older update returns false and changes nothing. The order matters: fields are copied
        /// first, and then the two RemoveDeleted helpers run against the context's property and
        /// option sets using the merged list. Only after that are the remaining references resolved
        /// by UpdateExtProps.
        /// </summary>
        public override bool UpdateFromDetail(TorrimexClientContext context, ref CollectionDetailDto current, CollectionDetailDto update)
        {
            //Only apply the update if it is not older than the local copy
            if (current != null && current.EntityVersionNo <= update.EntityVersionNo)
            {
                current.UpdateFromDetail(update);
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.CollectionExtendedProperties, current.CollectionExtendedPropertyList);
                OfflineRepoBaseHelpers.RemoveDeletedEpOptions(context.EpOptions, current.CollectionExtendedPropertyList);
                UpdateExtProps(context, ref current);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Public variant of the server delete list. It checks collection Read permission first and
        /// throws an unauthorized exception without calling the server. On a connectivity failure
        /// it returns null, not an empty list.
        /// </summary>
        public async Task<List<Guid>> GetDeletedCollections(long? deletedOnOrAfter)
        {
            if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Read))
            {
                throw new CollectionRepoException().UnauthorizedAccessException(nameof(GetDeletedCollections));
            }

            try
            {
                return await _collectionRepo.GetDeletedCollections(deletedOnOrAfter);
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sync-side variant used by InternalDataSyncTask. It makes the same server call with the
        /// same null-on-connectivity rule, but without the permission check. InternalDataSyncTask
        /// passes the ticks of the last sync date.
        /// </summary>
        public override async Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter)
        {
            try
            {
                return await _collectionRepo.GetDeletedCollections(deletedOnOrAfter);
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Eager-loads, for every extended property, its options and whichever of the four
        /// reference summaries it carries. A detail loaded through this query therefore arrives
        /// with the options and references that DeleteEntity and UpdateExtProps look at.
        /// </summary>
        public override IQueryable<CollectionDetailDto> IncludeDetailProperties(IQueryable<CollectionDetailDto> query)
        {
            return query
                .Include(x => x.CollectionExtendedPropertyList).ThenInclude(e => e.EpOptions)
                .Include(x => x.CollectionExtendedPropertyList).ThenInclude(e => e.Item)
                .Include(x => x.CollectionExtendedPropertyList).ThenInclude(e => e.Place)
                .Include(x => x.CollectionExtendedPropertyList).ThenInclude(e => e.Person)
                .Include(x => x.CollectionExtendedPropertyList).ThenInclude(e => e.Collection);
        }

        /// <summary>
        /// Stages the removal of a collection and its dependents in context without saving; callers
        /// save afterwards. For each extended property, its reference summary is removed only when
        /// no other property row shares its Value. Its options are removed next, then the property
        /// row, and finally the collection.
        /// </summary>
        public override void DeleteEntity(TorrimexClientContext context, CollectionDetailDto entity)
        {
            // A null property list returns at once, and nothing at all is staged, including the
            // collection row itself.
            if (entity.CollectionExtendedPropertyList == null)
            {
                return;
            }

            foreach (var prop in entity.CollectionExtendedPropertyList)
            {
                //Only remove these items if they are referenced only by this item.
                if (prop.Item != null)
                {
                    // Shared-reference check: counts extended property rows from any collection
                    // whose Value equals this one, excluding this row. Example: collections A and
                    // B both point at item X. Deleting A finds B's row, the count is 1, and the
                    // summary for item X stays.
                    var others = context.CollectionExtendedProperties.Where(p => p.Value == prop.Value && p.Id != prop.Id);
                    if (others.Count() == 0)
                    {
                        context.CItemSummaryDtos.Remove(prop.Item);
                    }
                }

                if (prop.Person != null)
                {
                    var others = context.CollectionExtendedProperties.Where(p => p.Value == prop.Value && p.Id != prop.Id);
                    if (others.Count() == 0)
                    {
                        context.CPersonSummaryDtos.Remove(prop.Person);
                    }
                }
                if (prop.Place != null)
                {
                    var others = context.CollectionExtendedProperties.Where(p => p.Value == prop.Value && p.Id != prop.Id);
                    if (others.Count() == 0)
                    {
                        context.CPlaceSummaryDtos.Remove(prop.Place);
                    }
                }
                if (prop.Collection != null)
                {
                    var others = context.CollectionExtendedProperties.Where(p => p.Value == prop.Value && p.Id != prop.Id);
                    if (others.Count() == 0)
                    {
                        context.CCollectionSummaryDtos.Remove(prop.Collection);
                    }
                }
                // Options belong to their single property, so they are removed without any sharing
                // check.
                if (prop.EpOptions != null)
                {
                    foreach (var option in prop.EpOptions)
                    {
                        context.EpOptions.Remove(option);
                    }
                }
                // The property row goes after its reference summary and options have been staged.
                context.CollectionExtendedProperties.Remove(prop);
            }

            // The collection row is removed last, after everything hanging off its property list.
            context.CollectionDetails.Remove(entity);
        }

        /// <summary>
        /// Replays one cached offline request against the server. Each branch sets the result type
        /// and rebuilds the DTO from the stored JSON, unless the caller passes resolveDto, a DTO
        /// produced by conflict resolution. It then calls the public method with addToCache false,
        /// so a replay that fails again is not cached a second time. The result counts as a success
        /// when a detail comes back or the call returns true.
        /// </summary>
        public override async Task<SyncCacheRequestResult<CollectionDetailDto>> HandleSyncCacheRequest(CachedRequest<CollectionDetailDto> request, object resolveDto = null)
        {
            var cacheResult = new SyncCacheRequestResult<CollectionDetailDto>();
            CollectionSummaryDto summary = null;
            CollectionDetailDto detailResult = null;
            bool boolResult = false;
            QueryBuilder<CollectionSummaryDto> query;
            // The stored RequestType string is mapped back to a collection request type. Anything
            // unrecognised falls to default, is logged with the serialised request, and yields an
            // unsuccessful result.
            switch (request.RequestType.ToCollectionRequestType())
            {
                default:
                    _logService.LogMessage($"No Handler for cached request type: {request.RequestType.ToItemRequestType().GetType().FullName}: Error syncing cahed request: {JsonConvert.SerializeObject(request)}");
                    break;

                case CollectionCacheRequestTypes.CreateCollection:
                    cacheResult.RequestType = SyncCacheRequestType.Create;
                    // Create: a DTO without a StartDate gets the time the request was first
                    // cached, so a later replay does not move the start to the replay time.
                    if (resolveDto == null)
                        resolveDto = JsonConvert.DeserializeObject<AddCollectionDto>(request.RequestDto);
                    // For requests cached by this class, RequestTime comes from
                    // DateTimeOffset.UtcNow. Its ticks are therefore UTC ticks and can be wrapped
                    // directly as a UTC DateTime.
                    if (!((AddCollectionDto)resolveDto).StartDate.HasValue)
                        ((AddCollectionDto)resolveDto).StartDate = new DateTime(request.RequestTime.Ticks, DateTimeKind.Utc);
                    detailResult = await CreateCollection((AddCollectionDto)resolveDto, false);
                    break;

                case CollectionCacheRequestTypes.UpdateCollection:
                    // Update: without a resolve DTO, the server's current summary is fetched so
                    // its version can be compared with the one the update was cached against.
                    cacheResult.RequestType = SyncCacheRequestType.HasProperties;
                    if (resolveDto == null)
                    {
                        query = QueryBuilder<CollectionSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equal);
                        var entities = await _collectionRepo.QueryCollections(query.Build());
                        // If the server returns no such collection, no branch below runs,
                        // detailResult stays null and the request is reported as unsuccessful.
                        summary = entities.FirstOrDefault();

                        if (summary != null)
                        {
                            // A different server version means the collection changed elsewhere
                            // after the update was cached. Example: the update was cached against
                            // version 4 and the server is now at 6. The server detail is fetched
                            // and TryResolveCachedRequestConflicts decides: a DTO it yields is
                            // sent, and otherwise nothing is sent in this pass.
                            if (summary.EntityVersionNo != request.EntityVersionNo)
                            {
                                //Server has this item, versions don't match, so there is a conflict
                                var dbDetail = await _collectionRepo.GetCollectionById(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, dbDetail, out object dto))
                                {
                                    detailResult = await UpdateCollection((UpdateCollectionDto)dto, false);
                                }
                                //Else, not resolved now, will try again later with resolve dto.
                            }
                            else
                            {
                                // The versions match, so the stored update is replayed exactly as
                                // it was cached.
                                detailResult = await UpdateCollection(JsonConvert.DeserializeObject<UpdateCollectionDto>(request.RequestDto), false);
                            }
                        }
                    }
                    else
                    {
                        // A resolve DTO from earlier conflict resolution is sent directly, without
                        // checking versions again.
                        detailResult = await UpdateCollection((UpdateCollectionDto)resolveDto, false);
                    }
                    break;

                case CollectionCacheRequestTypes.CompleteCollection:
                    // Complete uses the same version check as Update. Every path fills a missing
                    // EndDate with the original request time before sending, as a local DateTime
                    // with unspecified kind.
                    cacheResult.RequestType = SyncCacheRequestType.HasProperties;
                    if (resolveDto == null)
                    {
                        query = QueryBuilder<CollectionSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equal);
                        var entities = await _collectionRepo.QueryCollections(query.Build());
                        summary = entities.FirstOrDefault();

                        if (summary != null)
                        {
                            if (summary.EntityVersionNo != request.EntityVersionNo)
                            {
                                //Server has this item, versions don't match, so there is a conflict
                                var dbDetail = await _collectionRepo.GetCollectionById(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, dbDetail, out object dto))
                                {
                                    if (!((CompleteCollectionDto)dto).EndDate.HasValue)
                                        ((CompleteCollectionDto)dto).EndDate = request.RequestTime.DateTime;
                                    detailResult = await CompleteCollection((CompleteCollectionDto)dto, false);
                                }
                                //Else, not resolved now, will try again later with resolve dto.
                            }
                            else
                            {
                                // The stored DTO is deserialised into resolveDto so the EndDate
                                // default can be applied to it before the call.
                                resolveDto = JsonConvert.DeserializeObject<CompleteCollectionDto>(request.RequestDto);
                                if (!((CompleteCollectionDto)resolveDto).EndDate.HasValue)
                                    ((CompleteCollectionDto)resolveDto).EndDate = request.RequestTime.DateTime;
                                detailResult = await CompleteCollection((CompleteCollectionDto)resolveDto, false);
                            }
                        }
                    }
                    else
                    {
                        if (!((CompleteCollectionDto)resolveDto).EndDate.HasValue)
                            ((CompleteCollectionDto)resolveDto).EndDate = request.RequestTime.DateTime;
                        detailResult = await CompleteCollection((CompleteCollectionDto)resolveDto, false);
                    }
                    break;

                case CollectionCacheRequestTypes.DeleteCollection:
                    // Delete: the stored RequestDto is the collection id as a string, exactly as
                    // Delete wrote it when caching.
                    cacheResult.RequestType = SyncCacheRequestType.Other;
                    if (resolveDto == null)
                    {
                        boolResult = await Delete(Guid.Parse(request.RequestDto), false);
                    }
                    else
                    {
                        boolResult = await Delete((Guid)resolveDto, false);
                    }
                    break;

                case CollectionCacheRequestTypes.AddCollectionEventRecord:
                    // Event records are replayed as stored, with no version check.
                    cacheResult.RequestType = SyncCacheRequestType.Create;
                    if (resolveDto == null)
                    {
                        boolResult = await AddCollectionEventRecord(JsonConvert.DeserializeObject<AddEventRecordDto>(request.RequestDto), false);
                    }
                    else
                    {
                        boolResult = await AddCollectionEventRecord((AddEventRecordDto)resolveDto, false);
                    }
                    break;
            }

            // Delete and event-record branches report through boolResult; create, update and
            // complete report through detailResult. ResultDto stays null for the boolean branches.
            if (detailResult != null || boolResult == true)
            {
                cacheResult.Success = true;
                cacheResult.ResultDto = detailResult;
            }

            return cacheResult;
        }

        /// <summary>
        /// Incremental download of collections changed since the last recorded sync. The steps run
        /// in order: page changed active collections into SyncChunk workers, remove ids the server
        /// reports as deleted, page changed inactive collections into DeleteChunk workers, then
        /// store syncStart as the new LastSyncDate. The two removal steps need an existing sync
        /// record, so a first run only downloads. Any exception reaching the outer catch, including
        /// one rethrown from a worker, marks the sync Failed and returns false without moving
        /// LastSyncDate.
        /// </summary>
        protected override async Task<bool> InternalDataSyncTask()
        {
            TorrimexClientContext context = null;
            try
            {
                context = new TorrimexClientContext(_dbConfig);
                string entityName = typeof(CollectionDetailDto).Name;
                // There is one sync record per entity type name, here CollectionDetailDto. Null
                // means this type has never completed a sync into this local store.
                RepoSyncRecord syncRecord = context.RepoSyncRecords.FirstOrDefault(r => r.EntityName == entityName);
                // Captured before the first server query. Server changes made while this run is
                // paging then fall at or after the stored date, and the next run fetches them
                // again.
                DateTimeOffset syncStart = DateTimeOffset.UtcNow;
                // Page size comes from config; zero or a negative value falls back to 100.
                var updatesQuery = QueryBuilder<CollectionSummaryDto>.NewQuery().Take(_dbConfig.SyncBatchSize > 0 ? _dbConfig.SyncBatchSize : 100);
                // Incremental filter: collections created or modified at or after the last sync.
                // With no record, the whole active set is downloaded.
                if (syncRecord != null)
                {
                    updatesQuery = updatesQuery
                        .OpenGroup()
                        .Or(e => e.DateCreated, syncRecord.LastSyncDate, ComparisonOperator.GreaterThanOrEqual)
                        .Or(e => e.DateLastModified, syncRecord.LastSyncDate, ComparisonOperator.GreaterThanOrEqual)
                        .CloseGroup();
                }
                // Only active collections are downloaded in this pass; inactive ones are handled
                // by the completes pass below. Ascending DateLastModified gives the pages a fixed
                // order to skip through.
                updatesQuery = updatesQuery
                    .And(c => c.Active, true, ComparisonOperator.Equal)
                    .OrderBy(c => c.DateLastModified, OrderOperator.Ascending);
                // A result with no entities whose continuation is the built query. The first loop
                // pass therefore fetches page one through the same QueryContinuation path as every
                // later page.
                IQueryResult<CollectionSummaryDto> updates = new QueryResult<CollectionSummaryDto>(null, updatesQuery.Build());

                do
                {
                    // A fresh context each pass. The context created above is only used to read
                    // the sync record.
                    context?.Dispose();
                    context = new TorrimexClientContext(_dbConfig);
                    // Fetches the page described by the previous continuation. A null result
                    // starts no worker and ends the loop after the wait check below.
                    updates = await QueryContinuation(updates.ContinuationQuery);

                    if (updates != null)
                    {
                        long chunkStart = 0;
                        long chunkFinish = 0;
                        // Used only for the log line. With a continuation, Skip already points
                        // past this page: Skip 300 and Take 100 log 200 - 300. The last page has
                        // no continuation, so the range comes from the total: Count 250 with 50
                        // entities logs 200 - 250.
                        if (updates.ContinuationQuery != null)
                        {
                            chunkStart = updates.ContinuationQuery.Skip - updates.ContinuationQuery.Take;
                            chunkFinish = updates.ContinuationQuery.Skip;
                        }
                        else
                        {
                            chunkStart = (updates.Count - updates.Entities?.Count).GetValueOrDefault();
                            chunkFinish = updates.Count.GetValueOrDefault();
                        }
                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Syncing {chunkStart} - {chunkFinish} of {updates.Count}");

                        //Control the number of workers
                        if (_syncWorkers.Count() >= _maxSyncWorkers)
                        {
                            // At the cap of seven running chunks, the loop blocks on the current
                            // workers until any one of them finishes, and only then starts
                            // another.
                            var tasksArray = _syncWorkers.ToArray();
                            // Task.WaitAny returns the index of a finished task within the array
                            // it was given; the bounds check guards the lookup into that array.
                            var anyFinished = Task.WaitAny(tasksArray);
                            if (anyFinished >= 0 && anyFinished < tasksArray.Length)
                            {
                                Task finishedTask = tasksArray[anyFinished];
                                _syncWorkers.Remove(finishedTask);
                                // Observing the finished task rethrows any SyncChunk failure here.
                                // The outer catch then marks the run as failed.
                                finishedTask.GetAwaiter().GetResult();
                            }
                        }

                        //Spin up new worker
                        var chunkEntities = updates.Entities;
                        // The page's entity list was captured in a local before Task.Run, so the
                        // worker keeps this page even after updates is reassigned on the next
                        // pass.
                        var newWorker = Task.Run(async () =>
                        {
                            await SyncChunk(chunkEntities);
                        });
                        _syncWorkers.Add(newWorker);
                    }

                    // On the last page, or when the page query returned null, every running worker
                    // is waited on before the loop exits. Task.WaitAll throws if any of them
                    // failed.
                    if (updates?.ContinuationQuery == null && _syncWorkers.Count() > 0)
                    {
                        //Wait for them to finish
                        var workers = _syncWorkers.ToArray();
                        Task.WaitAll(workers);
                    }
                } while (updates?.ContinuationQuery != null);

                //remove the records that have been deleted on the server
                if (syncRecord != null)
                {
                    // Fetches server deletions since the last sync. A null result, as after a
                    // connectivity failure, skips this step.
                    var deletes = await GetDeletedEntities(syncRecord?.LastSyncDate.Ticks);
                    if (deletes != null)
                    {
                        context?.Dispose();
                        context = new TorrimexClientContext(_dbConfig);
                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Syncing {deletes.Count} deletes");
                        // Ids are processed in batches of SyncBatchSize, each batch starting on a
                        // fresh context with an empty change tracker.
                        foreach (var deletesChunk in deletes.SplitList(_dbConfig.SyncBatchSize))
                        {
                            context?.Dispose();
                            context = new TorrimexClientContext(_dbConfig);
                            foreach (var id in deletesChunk)
                            {
                                // Ids with no local copy are skipped.
                                var entity = await GetLocalDetailByAsync(context, i => i.Id == id);

                                if (entity != null)
                                {
                                    try
                                    {
                                        // Each id is staged and saved on its own, so one failing
                                        // id does not undo removals already saved.
                                        DeleteEntity(context, entity);
                                        await SaveChangesAsync(context, $"Sync error (DeleteEntity): {id}");
                                    }
                                    catch (Exception ex)
                                    {
                                        // After a failed save the context still holds the staged
                                        // removals, so it is replaced before the next id is
                                        // processed.
                                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error (DeleteEntity): {id}", ErrorLevel.Error, ex);
                                        context?.Dispose();
                                        context = new TorrimexClientContext(_dbConfig);
                                    }
                                }
                            }
                        }
                    }
                }

                //Grab the complete, deleted collections
                if (syncRecord != null)
                {
                    // The worker list is emptied before the completes pass; every update worker
                    // was already waited on above.
                    _syncWorkers.Clear();
                    // Uses the same incremental window and page size as the update pass, but
                    // selects collections with Active false. Their local copies are removed.
                    IQueryResult<CollectionSummaryDto> completes = new QueryResult<CollectionSummaryDto>(null, QueryBuilder<CollectionSummaryDto>.NewQuery()
                        .Take(_dbConfig.SyncBatchSize > 0 ? _dbConfig.SyncBatchSize : 100)
                        .OpenGroup()
                        .Or(e => e.DateCreated, syncRecord.LastSyncDate, ComparisonOperator.GreaterThanOrEqual)
                        .Or(e => e.DateLastModified, syncRecord.LastSyncDate, ComparisonOperator.GreaterThanOrEqual)
                        .CloseGroup()
                        .And(c => c.Active, false, ComparisonOperator.Equal)
                            .OrderBy(c => c.DateLastModified, OrderOperator.Ascending)
                            .Build());

                    do
                    {
                        context?.Dispose();
                        context = new TorrimexClientContext(_dbConfig);
                        completes = await QueryContinuation(completes.ContinuationQuery);

                        if (completes != null)
                        {
                            if (completes.ContinuationQuery != null)
                            {
                                _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Deleting {completes.ContinuationQuery.Skip - completes.ContinuationQuery.Take} - {completes.ContinuationQuery.Skip} of {completes.Count} completed Collections");
                            }
                            else
                            {
                                _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Deleting {completes.Count - completes.Entities?.Count} - {completes.Count} of {completes.Count} completed Collections");
                            }

                            //Control the number of workers
                            if (_syncWorkers.Count() >= _maxSyncWorkers)
                            {
                                var tasksArray = _syncWorkers.ToArray();
                                var anyFinished = Task.WaitAny(tasksArray);
                                if (anyFinished >= 0 && anyFinished < tasksArray.Length)
                                {
                                    Task finishedTask = tasksArray[anyFinished];
                                    // Unlike the update pass, the finished task is only removed,
                                    // not awaited. DeleteChunk logs its own errors and does not
                                    // rethrow them.
                                    _syncWorkers.Remove(finishedTask);
                                }
                            }

                            //Spin up new worker
                            var completedEntities = completes.Entities;
                            var newWorker = Task.Run(async () =>
                            {
                                // DeleteChunk removes the local copy of each inactive collection
                                // in the page.
                                await DeleteChunk(completedEntities);
                            });
                            _syncWorkers.Add(newWorker);
                        }

                        if (completes?.ContinuationQuery == null && _syncWorkers.Count() > 0)
                        {
                            //Wait for them to finish
                            var workers = _syncWorkers.ToArray();
                            // Waits for the remaining delete workers once the last page has been
                            // dispatched.
                            Task.WaitAll(workers);
                        }
                    } while (completes?.ContinuationQuery != null);
                }

                //Update the sync record
                if (syncRecord == null)
                {
                    // First run: a new sync record is added for this entity name.
                    syncRecord = new RepoSyncRecord();
                    syncRecord.EntityName = entityName;
                    context.RepoSyncRecords.Add(syncRecord);
                }
                else
                {
                    // The record read at the start belongs to the first context, which has since
                    // been disposed. It is looked up again in the current context before being
                    // changed.
                    syncRecord = context.RepoSyncRecords.FirstOrDefault(r => r.EntityName == entityName);
                }
                // The run's start time is stored, not its end time, so changes made during this
                // run are fetched again next time.
                syncRecord.LastSyncDate = syncStart;
                await SaveChangesAsync(context, $"Error saving sync");
            }
            catch (Exception ex)
            {
                // A failure leaves LastSyncDate unchanged, so the next run repeats the same
                // window.
                _syncStatus = OfflineRepoSyncStatus.Failed;
                _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error", ErrorLevel.Error, ex);
                return false;
            }
            finally
            {
                context?.Dispose();
                // Clearing here leaves no task references behind for the next run, including after
                // a failure.
                _syncWorkers.Clear();
            }

            return true;
        }

        /// <summary>
        /// Removes the local copies of a page of inactive collections, using one context for the
        /// whole page. Each removal is saved on its own. A failed save replaces the context, so
        /// later removals do not carry the failed changes. Errors are logged and not rethrown, so a
        /// failure here does not fail the sync run.
        /// </summary>
        private async Task DeleteChunk(IList<CollectionSummaryDto> entities)
        {
            TorrimexClientContext _localContext = null;
            try
            {
                // One context serves the whole page unless a failed save forces a new one.
                _localContext = new TorrimexClientContext(_dbConfig);
                foreach (var entity in entities)
                {
                    var detailEntity = await GetLocalDetailByAsync(_localContext, i => i.Id == entity.Id);
                    if (detailEntity != null)
                    {
                        try
                        {
                            DeleteEntity(_localContext, detailEntity);
                            await SaveChangesAsync(_localContext, "Sync error (DeleteEntity): " + entity.Id);
                        }
                        catch (Exception ex)
                        {
                            _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error (DeleteEntity): {entity.Id}", ErrorLevel.Error, ex);
                            _localContext?.Dispose();
                            _localContext = new TorrimexClientContext(_dbConfig);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage("Error in OfflineCollectionRepo DeleteChunk", ErrorLevel.Error, ex);
            }
            finally
            {
                _localContext?.Dispose();
            }
        }

        /// <summary>
        /// Worker body for one page of active summaries. With _syncDetailEntities set, the page's
        /// ids are fetched as full details in one server call and each is merged with
        /// PerformDetailSync; otherwise each summary is merged with PerformSummarySync. Each merge
        /// returns the context to use next, because a merge that hits an error disposes its context
        /// and creates a new one.
        /// </summary>
        private async Task SyncChunk(IList<CollectionSummaryDto> entities)
        {
            TorrimexClientContext _localContext = null;
            try
            {
                //Create a new context for each chunk
                _localContext = new TorrimexClientContext(_dbConfig);
                // The constructor sets this flag to true.
                if (_syncDetailEntities)
                {
                    // One server round trip per page. A failing server call propagates and fails
                    // this worker.
                    var detailedList = await GetDetailedEntities(entities.Select(e => e.Id));
                    foreach (var item in detailedList)
                    {
                        // The context is reassigned from the return value; a merge that recreated
                        // its context has already disposed the old one.
                        _localContext = await PerformDetailSync(_localContext, item);
                    }
                }
                else
                {
                    foreach (var item in entities)
                    {
                        _localContext = await PerformSummarySync(_localContext, item);
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage("Error in OfflineCollectionRepo SyncChunk", ErrorLevel.Error, ex);
                // Rethrowing lets InternalDataSyncTask observe the failure through GetResult or
                // Task.WaitAll.
                throw;
            }
            finally
            {
                _localContext?.Dispose();
            }
        }

        /// <summary>
        /// Merges one server detail into the local store and returns the context the caller should
        /// keep using. An inactive collection is removed locally. An active one is added, or
        /// updated unless the local copy has a higher version. Each failure is logged and answered
        /// with a fresh context, so one bad record does not block the rest of the page.
        /// </summary>
        private async Task<TorrimexClientContext> PerformDetailSync(TorrimexClientContext _localContext, CollectionDetailDto item, bool allowResync = true)
        {
            //Only keep active Collections
            var localDetailEntity = await GetLocalDetailByAsync(_localContext, i => i.Id == item.Id);

            // The server copy is inactive: any local copy is removed and nothing is added.
            if (!item.Active)
            {
                //Inactive / completed Collection.
                if (localDetailEntity != null)
                {
                    // Delete completed entity locally
                    try
                    {
                        // DeleteEntity stages the removal and the save commits it; a failure
                        // replaces the context.
                        DeleteEntity(_localContext, localDetailEntity);
                        await SaveChangesAsync(_localContext, $"{typeof(CollectionSummaryDto).Name} Sync error, deleting completed collection: {localDetailEntity.Id}");
                    }
                    catch (Exception ex)
                    {
                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error (DeleteEntity from Complete): {item.Id}", ErrorLevel.Error, ex);
                        _localContext?.Dispose();
                        _localContext = new TorrimexClientContext(_dbConfig);
                    }
                }
            }
            else
            {
                //Active Collection
                if (localDetailEntity != null)
                {
                    //Update this existing record
                    if (localDetailEntity.EntityVersionNo > item.EntityVersionNo)
                    {
                        // The local copy is newer than the server's, for example local version 5
                        // against server 4. It is kept and nothing is written.
                        return _localContext;
                    }
                    var update = item;
                    // Fields and references are merged into the tracked local entity before it is
                    // marked for update and saved.
                    UpdateFromDetail(_localContext, ref localDetailEntity, update);
                    try
                    {
                        UpdateEntity(_localContext, localDetailEntity);
                        await SaveChangesAsync(_localContext, $"{typeof(CollectionSummaryDto).Name} Sync error, updating detailed collection: {localDetailEntity.Id}");
                    }
                    catch (Exception ex)
                    {
                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error (UpdateEntity): {item.Id}", ErrorLevel.Error, ex);
                        _localContext?.Dispose();
                        _localContext = new TorrimexClientContext(_dbConfig);
                    }
                }
                else
                {
                    //This is a new record
                    try
                    {
                        var update = item;
                        // References are resolved before the add, so the new detail points at
                        // stored summary rows.
                        AddFromDetail(_localContext, ref update);
                        AddEntity(_localContext, update);
                        var result = await SaveChangesAsync(_localContext, $"{typeof(CollectionSummaryDto).Name} Sync error, adding detailed collection: {item.Id}");
                        switch (result)
                        {
                            case DbOperationResult.OperationCompleted:
                                break;
                            // A failed add is retried once on a fresh context. allowResync is
                            // false on the retry, so it cannot recurse again. The context the
                            // nested call returns is the one kept for later items.
                            case DbOperationResult.OperationFailed:
                                //Try again once with a fresh context
                                _localContext?.Dispose();
                                _localContext = new TorrimexClientContext(_dbConfig);
                                if (allowResync)
                                {
                                    _localContext = await PerformDetailSync(_localContext, item, false);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error (AddFromDetail): {item.Id}", ErrorLevel.Error, ex);
                        _localContext?.Dispose();
                        _localContext = new TorrimexClientContext(_dbConfig);
                    }
                }
            }
            return _localContext;
        }

        /// <summary>
        /// Summary counterpart of PerformDetailSync. It follows the same rules: delete when
        /// inactive, skip when the local copy is newer, otherwise update or add. An update only
        /// copies summary fields, and an add stores a detail built from the summary without calling
        /// UpdateExtProps.
        /// </summary>
        private async Task<TorrimexClientContext> PerformSummarySync(TorrimexClientContext _localContext, CollectionSummaryDto item, bool allowResync = true)
        {
            //Only keep active Collections
            var localDetailEntity = await GetLocalDetailByAsync(_localContext, i => i.Id == item.Id);

            //Update
            if (!item.Active)
            {
                //Inactive Collection, shouldn't have gotten through the summary query
                if (localDetailEntity != null)
                {
                    // DB Already had this entity, so delete
                    try
                    {
                        DeleteEntity(_localContext, localDetailEntity);
                        await SaveChangesAsync(_localContext, $"{typeof(CollectionSummaryDto).Name} Sync error, deleting completed collection: {localDetailEntity.Id}");
                    }
                    catch (Exception ex)
                    {
                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error (DeleteEntity from Complete): {item.Id}", ErrorLevel.Error, ex);
                        _localContext?.Dispose();
                        _localContext = new TorrimexClientContext(_dbConfig);
                    }
                }
            }
            else
            {
                //Active Collection
                if (localDetailEntity != null)
                {
                    // DB Already had this entity.
                    if (localDetailEntity.EntityVersionNo > item.EntityVersionNo)
                    {
                        return _localContext;
                    }
                    // The local entity is merged in place through the ref parameter. With equal
                    // versions, UpdateFromSummary leaves it unchanged, yet it is still marked for
                    // update and saved.
                    var update = localDetailEntity;
                    UpdateFromSummary(ref update, item);
                    try
                    {
                        UpdateEntity(_localContext, update);
                        await SaveChangesAsync(_localContext, $"{typeof(CollectionSummaryDto).Name} Sync error, updating summary collection: {update.Id}");
                    }
                    catch (Exception ex)
                    {
                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error (UpdateEntity): {item.Id}", ErrorLevel.Error, ex);
                        _localContext?.Dispose();
                        _localContext = new TorrimexClientContext(_dbConfig);
                    }
                }
                else
                {
                    try
                    {
                        // A new summary-only detail is added directly, with no reference
                        // resolution.
                        _localContext.Set<CollectionDetailDto>().Add(NewFromSummary(item));
                        var result = await SaveChangesAsync(_localContext, $"{typeof(CollectionSummaryDto).Name} Sync error, adding summary collection: {item.Id}");
                        switch (result)
                        {
                            case DbOperationResult.OperationCompleted:
                                break;
                            case DbOperationResult.OperationFailed:
                                //Try again once with a fresh context
                                _localContext?.Dispose();
                                _localContext = new TorrimexClientContext(_dbConfig);
                                // allowResync is false on the nested call, so a failed add is
                                // retried on a fresh context at most once.
                                if (allowResync)
                                {
                                    _localContext = await PerformSummarySync(_localContext, item, false);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logService.LogMessage($"{typeof(CollectionSummaryDto).Name} Sync error (NewFromSummary): {item.Id}", ErrorLevel.Error, ex);
                        _localContext?.Dispose();
                        _localContext = new TorrimexClientContext(_dbConfig);
                    }
                }
            }
            return _localContext;
        }

        #endregion

        #region Public API

        /// <summary>
        /// Reads one collection: from the server while online, which also writes it into the local
        /// store, or else from the local store. A connectivity failure during the server call sets
        /// webException, so the same call falls through to the local read; other errors propagate.
        /// The Read permission check applies only on the local path. Returns null when the
        /// collection is not stored locally.
        /// </summary>
        public async Task<CollectionDetailDto> GetCollectionById(Guid id)
        {
            CollectionDetailDto result = null;
            bool webException = false;

            if (_isOnline)
            {
                try
                {
                    result = await GetCollectionDetailInternal(id);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Read))
                {
                    throw new CollectionRepoException().UnauthorizedAccessException(nameof(GetCollectionById));
                }

                using (var context = GetContext())
                {
                    result = await GetLocalDetailByAsync(context, i => i.Id == id);
                }
            }

            return result;
        }

        /// <summary>
        /// Pages collections using an OData query string. Online, the server answers and its page
        /// is batch-saved into the local store. Offline, or after a connectivity failure, the query
        /// runs over the local detail rows.
        /// </summary>
        public async Task<PageResult<CollectionSummaryDto>> QueryCollections(string oDataQueryOptions = null)
        {
            PageResult<CollectionSummaryDto> result = null;
            bool webException = false;

            if (_isOnline)
            {
                try
                {
                    result = await QueryCollectionsInternal(oDataQueryOptions);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Read))
                {
                    throw new CollectionRepoException().UnauthorizedAccessException(nameof(QueryCollections));
                }

                // If the query string is null, ExtractTopSkip is not called at all, so skipTake
                // keeps this default value.
                var skipTake = new TopSkip();
                using (var context = GetContext())
                {
                    // $top and $skip are taken out of the query string before LinqToQuerystring
                    // runs. Filtering and ordering therefore apply to every local row, and the
                    // total is counted before paging. Example: 55 local matches with
                    // $top=10&$skip=20 give totalItems 55 and a page of rows 21 to 30.
                    var items = await context.CollectionDetails.LinqToQuerystring(oDataQueryOptions?.ExtractTopSkip(out skipTake), false, -1).ToListAsync();
                    var totalItems = items.Count();
                    result = new PageResult<CollectionSummaryDto>(items.AsQueryable().ApplyTopSkip(skipTake).ToList(), null, totalItems);
                }
            }

            return result;
        }

        public async Task<PageResult<CollectionSummaryDto>> QueryCollections(IRestQuery<CollectionSummaryDto> query)
        {
            // Turns the typed query into its REST string and reuses the string overload, including
            // its offline fallback.
            PageResult<CollectionSummaryDto> result = await QueryCollections(query.AsRestQuery());
            return result;
        }

        public async Task<IQueryResult<CollectionSummaryDto>> QueryCollectionsContinuation(IRestQuery<CollectionSummaryDto> query)
        {
            PageResult<CollectionSummaryDto> result = await QueryCollections(query.AsRestQuery());
            // Wraps the page as a continuation-style result built from the original query so
            // callers can keep paging; a null page yields null.
            return result?.AsQueryResult(query);
        }

        /// <summary>
        /// Detail counterpart of QueryCollections, with the same online-then-local fallback and the
        /// same in-memory top and skip handling.
        /// </summary>
        public async Task<PageResult<CollectionDetailDto>> QueryDetailCollections(string oDataQueryOptions = null)
        {
            PageResult<CollectionDetailDto> result = null;
            bool webException = false;

            if (_isOnline)
            {
                try
                {
                    result = await QueryDetailCollectionsInternal(oDataQueryOptions);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Read))
                {
                    throw new CollectionRepoException().UnauthorizedAccessException(nameof(QueryDetailCollections));
                }

                var skipTake = new TopSkip();
                using (var context = GetContext())
                {
                    var items = await context.CollectionDetails.LinqToQuerystring(oDataQueryOptions?.ExtractTopSkip(out skipTake), false, -1).ToListAsync();
                    var totalItems = items.Count();
                    result = new PageResult<CollectionDetailDto>(items.AsQueryable().ApplyTopSkip(skipTake).ToList(), null, totalItems);
                }
            }

            return result;
        }

        public async Task<PageResult<CollectionDetailDto>> QueryDetailCollections(IRestQuery<CollectionDetailDto> query)
        {
            PageResult<CollectionDetailDto> result = await QueryDetailCollections(query.AsRestQuery());
            return result;
        }

        public async Task<IQueryResult<CollectionDetailDto>> QueryDetailCollectionsContinuation(IRestQuery<CollectionDetailDto> query)
        {
            PageResult<CollectionDetailDto> result = await QueryDetailCollections(query.AsRestQuery());
            return result?.AsQueryResult(query);
        }

        /// <summary>
        /// Public entry point; delegates with addToCache true so an offline delete is queued for
        /// replay.
        /// </summary>
        public async Task<bool> Delete(Guid id)
        {
            return await Delete(id, true);
        }

        /// <summary>
        /// Removes the collection locally before anything else, then tries the server, and online
        /// success returns the server's answer. Offline, or on a connectivity failure, the delete
        /// is cached and true is returned. With addToCache false, as in HandleSyncCacheRequest,
        /// that case returns false, so the replay is reported as unsuccessful.
        /// </summary>
        public async Task<bool> Delete(Guid id, bool addToCache = true)
        {
            //Check local permissions
            if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Delete))
            {
                throw new CollectionRepoException().UnauthorizedAccessException("DeleteCollections");
            }

            //Always update local db first
            await DeleteLocalEntityByWithSaveAsync(i => i.Id == id);

            // By this point the local row is gone whatever the server does, including when the
            // server call throws a non-connectivity error.
            bool webException = false;
            if (_isOnline)
            {
                try
                {
                    //Try web
                    var result = await _collectionRepo.Delete(id);
                    return result;
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (addToCache && (!_isOnline || webException))
            {
                //Cache deleted item.
                var deleteRequest = new CachedRequest<CollectionDetailDto>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = CollectionCacheRequestTypes.DeleteCollection.AsString(),
                    RequestDto = id.ToString(),
                    DtoTypeName = typeof(Guid).AssemblyQualifiedName,
                };
                // RequestDto holds the bare id string, matching the Guid.Parse in
                // HandleSyncCacheRequest's delete branch.
                await CacheRequest(deleteRequest);
                return true;
            }

            //Not cached.
            return false;
        }

        public async Task<CollectionDetailDto> CreateCollection(AddCollectionDto dto)
        {
            // Public entry point with caching on. It returns null whenever the request was cached
            // instead of sent.
            var result = await CreateCollection(dto, true);
            return result;
        }

        /// <summary>
        /// Creates a collection. Online, the server result is written to the local store and
        /// returned. Offline, or on a connectivity failure, the request is cached and null is
        /// returned. No local placeholder is stored, so the collection appears locally only once a
        /// replay or a later sync brings it down.
        /// </summary>
        public async Task<CollectionDetailDto> CreateCollection(AddCollectionDto dto, bool addToCache = true)
        {
            //Check local permissions
            if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Create))
            {
                throw new CollectionRepoException().UnauthorizedAccessException(nameof(CreateCollection));
            }


            bool webException = false;
            if (_isOnline)
            {
                try
                {
                    //Try web
                    CollectionDetailDto result = await _collectionRepo.CreateCollection(dto);
                    //Update local DB
                    using (var context = GetContext())
                    {
                        // The server result is written locally before it is returned, so an
                        // immediate offline read finds it.
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (addToCache && (!_isOnline || webException))
            {
                //Cache created item.
                var createRequest = new CachedRequest<CollectionDetailDto>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = CollectionCacheRequestTypes.CreateCollection.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(createRequest);
                // Null here means the collection was queued, not created, and there is no local
                // copy for the caller to use yet.
                return null;
            }

            //Not cached.
            return null;
        }

        public async Task<CollectionDetailDto> CompleteCollection(CompleteCollectionDto updateDto)
        {
            var result = await CompleteCollection(updateDto, true);
            return result;
        }

        /// <summary>
        /// Marks a collection complete. Online, the server's result replaces the local copy.
        /// Offline, the request is cached with EntityId so a replay can compare versions. The local
        /// copy is also marked inactive with an EndDate of now, so local reads show the change at
        /// once. Returns that local copy, or null if the collection is not stored locally.
        /// </summary>
        public async Task<CollectionDetailDto> CompleteCollection(CompleteCollectionDto updateDto, bool addToCache = true)
        {
            //Check local permissions
            if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Update))
            {
                throw new CollectionRepoException().UnauthorizedAccessException(nameof(CompleteCollection));
            }

            bool webException = false;

            if (_isOnline)
            {
                try
                {
                    var result = await _collectionRepo.CompleteCollection(updateDto);

                    //Update local copy.
                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            if (addToCache && (!_isOnline || webException))
            {
                //Cache completed item.
                var updateRequest = new CachedRequest<CollectionDetailDto>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = CollectionCacheRequestTypes.CompleteCollection.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };
                // Caching comes before the local mirror, so the request stays queued even if the
                // local update below fails.
                await CacheRequest(updateRequest);

                // The using declaration keeps the context alive to the end of the method, covering
                // the save below.
                using var context = GetContext();
                var updated = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);
                if (updated != null)
                {
                    // Local mirror of the completion. The EndDate set here is the current UTC
                    // time, not the EndDate carried by the cached DTO.
                    updated.Active = false;
                    updated.EndDate = DateTime.UtcNow;
                    updated.UpdateAuditProperties();
                    await InsertOrUpdateLocalEntityWithSaveAsync(context, updated);
                }
                return updated;
            }

            //Not cached.
            return null;
        }

        public async Task<CollectionDetailDto> UpdateCollection(UpdateCollectionDto updateDto)
        {
            var result = await UpdateCollection(updateDto, true);
            return result;
        }

        /// <summary>
        /// Updates a collection, with the same online and cache paths as CompleteCollection.
        /// Offline, the name, description and extended properties from the DTO are applied to the
        /// local copy.
        /// </summary>
        public async Task<CollectionDetailDto> UpdateCollection(UpdateCollectionDto updateDto, bool addToCache = true)
        {
            //Check local permissions
            if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Update))
            {
                throw new CollectionRepoException().UnauthorizedAccessException(nameof(UpdateCollection));
            }

            bool webException = false;

            if (_isOnline)
            {
                try
                {
                    var result = await _collectionRepo.UpdateCollection(updateDto);

                    //Update local copy.
                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            if (addToCache && (!_isOnline || webException))
            {
                //Cache updated item.
                var updateRequest = new CachedRequest<CollectionDetailDto>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = CollectionCacheRequestTypes.UpdateCollection.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(updateRequest);

                using var context = GetContext();
                // If the collection is not stored locally, nothing is mirrored and null is
                // returned, even though the request was cached.
                var updated = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);
                if (updated != null)
                {
                    // Failures while applying the local mirror are swallowed. The request is
                    // already cached, and updated is still returned, possibly only partly changed.
                    try
                    {
                        updated.Name = updateDto.Name;
                        updated.Description = updateDto.Description;
                        updated.CollectionExtendedPropertyList.UpdateCollectionExtendedProperties(updateDto.CollectionExtendedPropertyList);
                        // As in UpdateFromDetail, the merged list is passed with the context's
                        // property set to RemoveDeletedListEntities before the save.
                        OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.CollectionExtendedProperties, updated.CollectionExtendedPropertyList);
                        updated.UpdateAuditProperties();
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, updated);
                    }
                    catch (Exception)
                    {
                    }
                }
                return updated;
            }

            //Not cached.
            return null;
        }

        /// <summary>
        /// Get collections with a specific extended property
        /// </summary>
        /// <param name="dto">The search object</param>
        public async Task<IList<CollectionDetailDto>> GetCollectionsWithProperty(GetCollectionWithPropertyDto dto)
        {
            // Online, the server answers and each returned detail is saved locally. Offline, the
            // DTO is translated into an advanced-search tree and then into a LINQ predicate over
            // the local details.
            IList<CollectionDetailDto> result = null;
            bool webException = false;
            if (_isOnline)
            {
                try
                {
                    result = await GetCollectionsWithPropertyInternal(dto);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Read))
                {
                    throw new CollectionRepoException().UnauthorizedAccessException(nameof(GetCollectionsWithProperty));
                }

                // Uses the flat search keys, such as ExtendedPropertyItemValueName, that
                // GetQueryCollectionLookup maps to member paths.
                var propertyLookup = GetQueryCollectionLookup();
                var advDto = new AdvancedSearchDto();
                advDto.CustomQuery.LogicalCondition = LogicalCondition.AND;

                // A template id other than Guid.Empty takes precedence over a template name. With
                // neither, no template rule is added.
                if (dto.TemplateId != null && dto.TemplateId != Guid.Empty)
                {
                    advDto.CustomQuery.Rules.Add(new CustomDetailedQueryDto()
                    {
                        Property = GetCollectionByProperty.TemplateId.ToString(),
                        Comparator = ComparisonType.Equals,
                        Value = dto.TemplateId.ToString()
                    });
                }
                else
                {
                    if (!string.IsNullOrEmpty(dto.TemplateName))
                    {
                        advDto.CustomQuery.Rules.Add(new CustomDetailedQueryDto()
                        {
                            Property = GetCollectionByProperty.TemplateName.ToString(),
                            Comparator = ComparisonType.Equals,
                            Value = dto.TemplateName
                        });
                    }
                }

                // Shapes the tree. With a template rule and OR, the search properties form an OR
                // subgroup ANDed with the template: template T with properties A and B gives T AND
                // (A OR B). Without a template rule, OR turns the top level into OR, giving A OR
                // B. In every other case all the rules are ANDed.
                if (advDto.CustomQuery.Rules.Count > 0 && dto.LogicalOperator == LogicalCondition.OR)
                {
                    CustomDetailedQueryDto subGroup = new CustomDetailedQueryDto()
                    {
                        LogicalCondition = LogicalCondition.OR,
                        Comparator = ComparisonType.Equals
                    };
                    dto.SearchProperties.ForEach(p =>
                    {
                        subGroup.Rules.Add(new CustomDetailedQueryDto()
                        {
                            Comparator = p.Comparator,
                            Property = p.Property.ToString(),
                            Value = p.Value
                        });
                    });
                    advDto.CustomQuery.Rules.Add(subGroup);
                }
                else
                {
                    if (dto.LogicalOperator == LogicalCondition.OR)
                    {
                        advDto.CustomQuery.LogicalCondition = LogicalCondition.OR;
                    }
                    dto.SearchProperties.ForEach(p =>
                    {
                        advDto.CustomQuery.Rules.Add(new CustomDetailedQueryDto()
                        {
                            Comparator = p.Comparator,
                            Property = p.Property.ToString(),
                            Value = p.Value
                        });
                    });
                }

                // The tree becomes a predicate over CollectionDetailDto, with each rule's property
                // resolved through the lookup.
                var predicate = LinqQueryBuilder.BuildQuery<CollectionDetailDto>(advDto.CustomQuery, propertyLookup);
                // Only active collections come back from the local store, whatever the search
                // asked for.
                predicate = predicate.And(p => p.Active == true);

                using (var context = GetContext())
                {
                    result = await GetLocalDetailsByAsync(context, predicate);
                }
            }
            return result;
        }

        /// <summary>
        /// String form of the property search. Online it uses the server. Offline it builds a
        /// single equality rule and queries the local details, returning active ones only.
        /// </summary>
        public async Task<IList<CollectionDetailDto>> GetCollectionsWithProperty(string propertyName, string propertyValue, string mappedPropertyName = null)
        {
            IList<CollectionDetailDto> result = null;
            bool webException = false;
            if (_isOnline)
            {
                try
                {
                    result = await GetCollectionsWithPropertyInternal(propertyName, propertyValue, mappedPropertyName);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Read))
                {
                    throw new CollectionRepoException().UnauthorizedAccessException(nameof(GetCollectionsWithProperty));
                }

                // Uses the path-style keys of GetCollectionLookup.
                var propertyLookup = GetCollectionLookup();

                CustomDetailedQueryDto queryDto;
                // Name, with no mapped property, is treated as the collection's own Name field.
                if (string.IsNullOrEmpty(mappedPropertyName) && propertyName == "Name")
                {
                    queryDto = AdvancedSearchQueryBuilder<CollectionDetailDto>.NewAndQuery()
                    .AddParameter(propertyName, propertyValue, ComparisonType.Equals)
                    .Build();
                }
                else
                {
                    using (var context = GetContext())
                    {
                        // Any other name is taken as an extended property name. The first local
                        // property row with that name supplies the data type that types the
                        // comparison. If no local row has the name, an empty list is returned
                        // without any query.
                        var epProp = context.CollectionExtendedProperties.FirstOrDefault(x => x.ExtendedPropertyName == propertyName);
                        if (epProp != null)
                        {
                            // Reference types pass mappedPropertyName to GetRefPropertyType to
                            // choose the comparison type; other types use GetPropertyType.
                            if (epProp.IsReferenceTypeExtendedProperty())
                            {
                                queryDto = AdvancedSearchQueryBuilder<CollectionDetailDto>.NewAndQuery()
                                .AddParameter(propertyName, propertyValue, ComparisonType.Equals, epProp.ExtendedPropertyDataType.GetRefPropertyType(mappedPropertyName))
                                .Build();
                            }
                            else
                            {
                                queryDto = AdvancedSearchQueryBuilder<CollectionDetailDto>.NewAndQuery()
                                .AddParameter(propertyName, propertyValue, ComparisonType.Equals, epProp.ExtendedPropertyDataType.GetPropertyType())
                                .Build();
                            }
                        }
                        else
                        {
                            return new List<CollectionDetailDto>();
                        }
                    }
                }

                var predicate = LinqQueryBuilder.BuildQuery<CollectionDetailDto>(queryDto, propertyLookup);
                predicate = predicate.And(p => p.Active == true);

                using (var context = GetContext())
                {
                    result = await GetLocalDetailsByAsync(context, predicate);
                }
            }
            return result;
        }

        /// <summary>
        /// Fetches full details for a list of ids. Offline it returns only the locally stored ones,
        /// so ids never stored locally are simply absent from the result.
        /// </summary>
        public async Task<List<CollectionDetailDto>> GetDetailedCollections(GetDetailedCollectionsDto dto)
        {
            IList<CollectionDetailDto> result = null;
            bool webException = false;
            if (_isOnline)
            {
                try
                {
                    result = await GetDetailedCollectionsInternal(dto);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Read))
                {
                    throw new CollectionRepoException().UnauthorizedAccessException(nameof(GetDetailedCollections));
                }
                Expression<Func<CollectionDetailDto, bool>> predicate = (x) =>
                      dto.CollectionsIds.Contains(x.Id);
                using (var context = GetContext())
                {
                    result = await GetLocalDetailsByAsync(context, predicate);
                }
            }
            return result.ToList();
        }

        /// <summary>
        /// Finds collections whose extended properties reference a given item, person, place or
        /// collection. Offline, a reference matches on its data type and on a stored Value equal to
        /// the entity id as a string. The results are then narrowed by state and by template.
        /// </summary>
        public async Task<List<CollectionDetailDto>> GetEntitiesDetailedCollections(GetEntitiesCollectionsDto dto)
        {
            IList<CollectionDetailDto> result = null;
            bool webException = false;
            if (_isOnline)
            {
                try
                {
                    result = await GetEntitiesDetailedCollectionsInternal(dto);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Read))
                {
                    throw new CollectionRepoException().UnauthorizedAccessException(nameof(GetCollectionsWithProperty));
                }

                Expression<Func<CollectionDetailDto, bool>> predicate = null;

                // The entity type picks the reference data type. Place and Person match their own
                // types, Collection matches CollectionPicker, and Item or any unlisted type
                // matches Picker.
                switch (dto.EntityType)
                {
                    case TemplateFor.Place:
                        {
                            // The id is compared as text with Value, so a match needs both written
                            // in the same Guid string format.
                            predicate = (x) => x.CollectionExtendedPropertyList.Any(p => (p.ExtendedPropertyDataType == TemplateDataTypes.Place && p.Value == dto.EntityId.ToString()));
                        }
                        break;
                    case TemplateFor.Person:
                        {
                            predicate = (x) => x.CollectionExtendedPropertyList.Any(p => (p.ExtendedPropertyDataType == TemplateDataTypes.Person && p.Value == dto.EntityId.ToString()));
                        }
                        break;
                    case TemplateFor.Item:
                    default:
                        {
                            predicate = (x) => x.CollectionExtendedPropertyList.Any(p => (p.ExtendedPropertyDataType == TemplateDataTypes.Picker && p.Value == dto.EntityId.ToString()));
                        }
                        break;
                    case TemplateFor.Collection:
                        {
                            predicate = (x) => x.CollectionExtendedPropertyList.Any(p => (p.ExtendedPropertyDataType == TemplateDataTypes.CollectionPicker && p.Value == dto.EntityId.ToString()));
                        }
                        break;
                }

                // Completed means Active is not true; Both adds no filter.
                switch (dto.CollectionState)
                {
                    case CollectionState.Active:
                        predicate = predicate.And(x => x.Active == true);
                        break;
                    case CollectionState.Completed:
                        predicate = predicate.And(x => x.Active != true);
                        break;
                    case CollectionState.Both:
                        break;
                }

                // A template id narrows the results to that template; null leaves every template
                // in.
                if (dto.TemplateId != null)
                {
                    predicate = predicate.And(x => x.TemplateId == dto.TemplateId.Value);
                }

                using (var context = GetContext())
                {
                    result = await GetLocalDetailsByAsync(context, predicate);
                }
            }
            return result.ToList();
        }

        /// <summary>
        /// Server-only call that passes the id, file path and file name through; there is no
        /// offline path. Any failure, connectivity or not, returns false, and a connectivity
        /// failure also queues an online check.
        /// </summary>
        public async Task<bool> GetCollectionConNote(Guid id, string filePath, string fileName = "")
        {
            try
            {
                var response = await _collectionRepo.GetCollectionConNote(id, filePath, fileName);
                return response;
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                return false;
            }
        }

        public async Task<bool> AddCollectionEventRecord(AddEventRecordDto addDto)
        {
            var result = await AddCollectionEventRecord(addDto, true);
            return result;
        }

        /// <summary>
        /// Adds an event record. Online, the server's answer is returned. Offline, or on a
        /// connectivity failure, the record is cached and true is returned, with nothing written
        /// locally. With addToCache false, as in replay, that case returns false.
        /// </summary>
        public async Task<bool> AddCollectionEventRecord(AddEventRecordDto dto, bool addToCache = true)
        {
            //Check local permissions
            if (!_permissionService.HasPermission(PermissionModule.Collection, DataAccessMode.Update))
            {
                throw new PersonRepoException().UnauthorizedAccessException(nameof(AddCollectionEventRecord));
            }

            bool webException = false;

            if (_isOnline)
            {
                try
                {
                    var result = await _collectionRepo.AddCollectionEventRecord(dto);
                    return result;
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            //Cache the event.
            if (addToCache && (!_isOnline || webException))
            {
                var addRequest = new CachedRequest<CollectionDetailDto>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = CollectionCacheRequestTypes.AddCollectionEventRecord.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(addRequest);
                return true;
            }
            return false;

        }

        #endregion Public API

        #region Private

        /// <summary>
        /// Maps search keys to member paths on CollectionDetailDto for the string-based
        /// GetCollectionsWithProperty. Top-level fields map to themselves, and every typed
        /// extended-value key maps to the single Value string. Each reference summary field is
        /// keyed by its own full path.
        /// </summary>
        private IDictionary<string, string> GetCollectionLookup()
        {
            //For advanced search, we need to link the LinqQueryBuilder values with actual property names
            return new Dictionary<string, string>
            {
                { nameof(CollectionDetailDto.Id),                                   nameof(CollectionDetailDto.Id) },
                { nameof(CollectionDetailDto.Name),                                 nameof(CollectionDetailDto.Name) },
                { nameof(CollectionDetailDto.Description),                          nameof(CollectionDetailDto.Description) },
                { nameof(CollectionDetailDto.Active),                               nameof(CollectionDetailDto.Active) },
                { nameof(CollectionDetailDto.TemplateName),                         nameof(CollectionDetailDto.TemplateName) },
                { nameof(CollectionDetailDto.TemplateId),                           nameof(CollectionDetailDto.TemplateId) },
                { nameof(CollectionDetailDto.StartDate),                            nameof(CollectionDetailDto.StartDate) },
                { nameof(CollectionDetailDto.EndDate),                              nameof(CollectionDetailDto.EndDate) },

                // Extended Properties
                { nameof(ReadCollectionExtendedPropertyDto.ExtendedPropertyId),   $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.ExtendedPropertyId)}" },
                { "ExtendedPropertyDateValue",            $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyDateTimeValue",        $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyStringValue",          $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyNumberValue",          $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyDecimalValue",         $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyBoolValue",            $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyOptionValue",          $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },

                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Id)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Id)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Name)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Name)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Description)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Description)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.SkuId)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.SkuId)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.SkuName)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.SkuName)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.SkuNumber)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.SkuNumber)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceId)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceId)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceName)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceName)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.DateLastMoved)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.DateLastMoved)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PersonId)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PersonId)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PersonGivenName)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PersonGivenName)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PersonSurame)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PersonSurame)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PersonEmail)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PersonEmail)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.State)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.State)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.TagNumber)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.TagNumber)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.TagType)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.TagType)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceLeftBower)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceLeftBower)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceRightBower)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceRightBower)}" },

                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.Id)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.Id)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.Name)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.Name)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.Description)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.Description)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TemplateId)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TemplateId)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TemplateName)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TemplateName)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TagNumber)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TagNumber)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TagType)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TagType)}" },

                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Id)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Id)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.GivenName)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.GivenName)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Surname)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Surname)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Email)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Email)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TemplateId)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TemplateId)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TemplateName)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TemplateName)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TagNumber)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TagNumber)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TagType)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TagType)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.PlaceName)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.PlaceName)}" },

                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Collection)}.{nameof(CCollectionSummaryDto.Id)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Collection)}.{nameof(CCollectionSummaryDto.Id)}" },
                { $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Collection)}.{nameof(CCollectionSummaryDto.Name)}", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Collection)}.{nameof(CCollectionSummaryDto.Name)}" },

                // Entity properties
                { nameof(CollectionDetailDto.DateCreated),                          nameof(CollectionDetailDto.DateCreated) },
                { nameof(CollectionDetailDto.CreatedByUserId),                      nameof(CollectionDetailDto.CreatedByUserId) },
                { nameof(CollectionDetailDto.DateLastModified),                     nameof(CollectionDetailDto.DateLastModified) },
                { nameof(CollectionDetailDto.LastModifiedByUserId),                 nameof(CollectionDetailDto.LastModifiedByUserId) },
            };
        }

        /// <summary>
        /// Lookup for the DTO-based GetCollectionsWithProperty. It has the same top-level and value
        /// keys plus ExtendedPropertyName, and reference summary fields sit under flat keys such as
        /// ExtendedPropertyPersonValueEmail. It covers fewer summary fields than
        /// GetCollectionLookup.
        /// </summary>
        private IDictionary<string, string> GetQueryCollectionLookup()
        {
            //For advanced search, we need to link the LinqQueryBuilder values with actual property names
            return new Dictionary<string, string>
            {
                { nameof(CollectionDetailDto.Id),                                   nameof(CollectionDetailDto.Id) },
                { nameof(CollectionDetailDto.Name),                                 nameof(CollectionDetailDto.Name) },
                { nameof(CollectionDetailDto.Description),                          nameof(CollectionDetailDto.Description) },
                { nameof(CollectionDetailDto.Active),                               nameof(CollectionDetailDto.Active) },
                { nameof(CollectionDetailDto.TemplateName),                         nameof(CollectionDetailDto.TemplateName) },
                { nameof(CollectionDetailDto.TemplateId),                           nameof(CollectionDetailDto.TemplateId) },
                { nameof(CollectionDetailDto.StartDate),                            nameof(CollectionDetailDto.StartDate) },
                { nameof(CollectionDetailDto.EndDate),                              nameof(CollectionDetailDto.EndDate) },

                // Extended Properties
                { "ExtendedPropertyId",   $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.ExtendedPropertyId)}" },
                { "ExtendedPropertyName",   $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.ExtendedPropertyName)}" },
                { "ExtendedPropertyDateValue",            $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyDateTimeValue",        $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyStringValue",          $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyNumberValue",          $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyDecimalValue",         $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyBoolValue",            $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },
                { "ExtendedPropertyOptionValue",          $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Value)}" },

                { "ExtendedPropertyItemValue", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Id)}" },
                { "ExtendedPropertyItemValueName", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Name)}" },
                { "ExtendedPropertyItemValueDescription", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.Description)}" },
                { "ExtendedPropertyItemValueDateLastMoved", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.DateLastMoved)}" },
                { "ExtendedPropertyItemValueTagNumber", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.TagNumber)}" },
                { "ExtendedPropertyItemValuePlaceId", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceId)}" },
                { "ExtendedPropertyItemValuePlaceName", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Item)}.{nameof(CItemSummaryDto.PlaceName)}" },

                { "ExtendedPropertyPlaceValue", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.Id)}" },
                { "ExtendedPropertyPlaceValueName", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.Name)}" },
                { "ExtendedPropertyPlaceValueTagNumber", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Place)}.{nameof(CPlaceSummaryDto.TagNumber)}" },

                { "ExtendedPropertyPersonValue", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Id)}" },
                { "ExtendedPropertyPersonValueGivenName", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.GivenName)}" },
                { "ExtendedPropertyPersonValueSurname", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Surname)}" },
                { "ExtendedPropertyPersonValueEmail", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.Email)}" },
                { "ExtendedPropertyPersonValueTagNumber", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.TagNumber)}" },
                { "ExtendedPropertyPersonValuePlaceName", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Person)}.{nameof(CPersonSummaryDto.PlaceName)}" },

                { "ExtendedPropertyCollectionValue", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Collection)}.{nameof(CCollectionSummaryDto.Id)}" },
                { "ExtendedPropertyCollectionValueName", $"{nameof(CollectionDetailDto.CollectionExtendedPropertyList)}.{nameof(ReadCollectionExtendedPropertyDto.Collection)}.{nameof(CCollectionSummaryDto.Name)}" },

                // Entity properties
                { nameof(CollectionDetailDto.DateCreated),                          nameof(CollectionDetailDto.DateCreated) },
                { nameof(CollectionDetailDto.CreatedByUserId),                      nameof(CollectionDetailDto.CreatedByUserId) },
                { nameof(CollectionDetailDto.DateLastModified),                     nameof(CollectionDetailDto.DateLastModified) },
                { nameof(CollectionDetailDto.LastModifiedByUserId),                 nameof(CollectionDetailDto.LastModifiedByUserId) },
            };
        }

        /// <summary>
        /// Server read followed by a local insert or update. The save runs inside Task.Run but is
        /// awaited at once, so the caller returns only after the local write. The server object is
        /// returned whether or not the save succeeded, and the task's own return value is
        /// discarded.
        /// </summary>
        private async Task<CollectionDetailDto> GetCollectionDetailInternal(Guid id)
        {
            var collection = await _collectionRepo.GetCollectionById(id);
            if (collection != null)
            {
                var cacheCollection = Task.Run(async () =>
                {
                    using (var context = GetContext())
                    {
                        var saveResult = await InsertOrUpdateLocalEntityWithSaveAsync(context, collection);
                        switch (saveResult)
                        {
                            case DbOperationResult.OperationCompleted:
                                return collection;
                            case DbOperationResult.OperationFailed:
                                return null;
                            default:
                                return null;
                        }
                    }
                });
                await cacheCollection;
            }
            return collection;
        }

        /// <summary>
        /// Fetches matching details from the server and writes each into the local store on one
        /// context. It saves after every entity, so entities saved earlier stay saved if a later
        /// one fails.
        /// </summary>
        private async Task<IList<CollectionDetailDto>> GetCollectionsWithPropertyInternal(GetCollectionWithPropertyDto dto)
        {
            var entities = await _collectionRepo.GetCollectionsWithProperty(dto);
            if (entities != null)
            {
                var cacheCollections = Task.Run(async () =>
                {
                    using (var context = new TorrimexClientContext(_dbConfig))
                    {
                        foreach (var entity in entities)
                        {
                            await InsertOrUpdateFromDetailAsync(context, entity);
                            await SaveChangesAsync(context, $"{nameof(GetCollectionsWithPropertyInternal)}");
                        }
                    }
                });
                await cacheCollections;
            }
            return entities;
        }


        /// <summary>
        /// Same caching pattern as the DTO overload, for the string-based search.
        /// </summary>
        private async Task<IList<CollectionDetailDto>> GetCollectionsWithPropertyInternal(string propertyName, string propertyValue, string mappedPropertyName = null)
        {
            var entities = await _collectionRepo.GetCollectionsWithProperty(propertyName, propertyValue, mappedPropertyName);
            if (entities != null)
            {
                var cacheCollections = Task.Run(async () =>
                {
                    using (var context = new TorrimexClientContext(_dbConfig))
                    {
                        foreach (var entity in entities)
                        {
                            await InsertOrUpdateFromDetailAsync(context, entity);
                            await SaveChangesAsync(context, $"{nameof(GetCollectionsWithPropertyInternal)}");
                        }
                    }
                });
                await cacheCollections;
            }
            return entities;
        }

        /// <summary>
        /// Server lookup by referenced entity, cached locally one entity at a time.
        /// </summary>
        private async Task<IList<CollectionDetailDto>> GetEntitiesDetailedCollectionsInternal(GetEntitiesCollectionsDto dto)
        {
            var entities = await _collectionRepo.GetEntitiesDetailedCollections(dto);
            if (entities != null)
            {
                var cacheCollections = Task.Run(async () =>
                {
                    using (var context = new TorrimexClientContext(_dbConfig))
                    {
                        foreach (var entity in entities)
                        {
                            await InsertOrUpdateFromDetailAsync(context, entity);
                            await SaveChangesAsync(context, $"{nameof(GetEntitiesDetailedCollectionsInternal)}");
                        }
                    }
                });
                await cacheCollections;
            }
            return entities;
        }

        /// <summary>
        /// Server lookup by id list, cached locally one entity at a time before the list is
        /// returned.
        /// </summary>
        private async Task<IList<CollectionDetailDto>> GetDetailedCollectionsInternal(GetDetailedCollectionsDto dto)
        {
            var entities = await _collectionRepo.GetDetailedCollections(dto);
            if (entities != null)
            {
                var cacheCollections = Task.Run(async () =>
                {
                    using (var context = new TorrimexClientContext(_dbConfig))
                    {
                        foreach (var entity in entities)
                        {
                            await InsertOrUpdateFromDetailAsync(context, entity);
                            await SaveChangesAsync(context, $"{nameof(GetEntitiesDetailedCollectionsInternal)}");
                        }
                    }
                });
                await cacheCollections;
            }
            return entities;
        }

        /// <summary>
        /// Summary page from the server, written locally through the base batch insert-or-update;
        /// the returned count is not used.
        /// </summary>
        private async Task<PageResult<CollectionSummaryDto>> QueryCollectionsInternal(string oDataQueryOptions)
        {
            var result = await _collectionRepo.QueryCollections(oDataQueryOptions);

            if (result != null)
            {
                var cacheEntities = Task.Run(async () =>
                {
                    var count = await BatchInsertOrUpdateFromSummaryWithSaveAsync(result.Items.ToList());
                });
                await cacheEntities;
            }
            return result;
        }

        /// <summary>
        /// Detail page from the server. Each item is inserted or updated and saved in turn before
        /// the page is returned.
        /// </summary>
        private async Task<PageResult<CollectionDetailDto>> QueryDetailCollectionsInternal(string oDataQueryOptions)
        {
            var result = await _collectionRepo.QueryDetailCollections(oDataQueryOptions);

            if (result != null)
            {
                var cacheEntities = Task.Run(async () =>
                {
                    using (var context = new TorrimexClientContext(_dbConfig))
                    {
                        foreach (var entity in result.Items)
                        {
                            await InsertOrUpdateFromDetailAsync(context, entity);
                            await SaveChangesAsync(context, $"{nameof(QueryDetailCollectionsInternal)}");
                        }
                    }
                });
                await cacheEntities;
            }
            return result;
        }

        #endregion Private
        #region New

        /// <summary>
        /// Media operations are not offered for collections; each of these three overrides throws
        /// NotSupportedException.
        /// </summary>
        protected override Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

        protected override Task<CollectionDetailDto> DeleteMedia(Guid itemId, Guid mediaId, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

        protected override Task<CollectionDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
