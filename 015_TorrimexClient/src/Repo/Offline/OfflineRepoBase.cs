/*
 * Keeps a local database copy of one entity type in step with a server, with subclasses supplying
 * the paging query, summary and detail mapping, cached-request handling and media operations.
 * SyncOfflineData uses a one-slot semaphore to check and start a sync, so concurrent callers share
 * one running task. InternalDataSyncTask reads the entity's RepoSyncRecord to choose a starting
 * date, then requests pages filtered by that date, writes each page through SyncChunk and advances
 * the record. At the end it finalises the record and drops queued requests whose entities are
 * gone. Connectivity events keep _isOnline current, and the sync checks that field before it
 * starts. The insert, update and delete helpers route through the abstract mappers and through
 * AddEntity and UpdateEntity; methods that take a context only stage changes on it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Model.Query;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Client.Repo.Offline
{
    public abstract partial class OfflineRepoBase<TSummaryEntity, TDetailEntity> : IBaseOfflineRepo
        where TSummaryEntity : EntityDtoBase
        where TDetailEntity : TSummaryEntity
    {
        /// <summary>
        /// Set to Syncing when a data sync starts and to Synced only when it returns true. A failed
        /// or faulted sync sets it to Error, so a later call can start a new sync.
        /// </summary>
        protected OfflineRepoSyncStatus _syncStatus;

        /// <summary>
        /// When true, SyncChunk fetches full details for each chunk's IDs and syncs those; when
        /// false, it syncs each summary as received.
        /// </summary>
        protected bool _syncDetailEntities;
        /// <summary>
        /// Seeded in the constructor and then flipped by the connectivity events; SyncOfflineData
        /// checks only this field, not the live IsOnline property.
        /// </summary>
        protected bool _isOnline;
        protected readonly ITorrimexOnlineConnectivityService _onlineConnectivityService;
        private readonly IOfflineDbConfig _dbConfig;
        private readonly IAuthorisedHttpTransferConfigService _authorisedHttpTransfer;
        protected readonly ILogService _logService;

        private int _maxSaveRetry = 5;

        /// <summary>
        /// The running data sync, shared so that a caller arriving mid-sync awaits the same task
        /// instead of starting another; it is set to null once that sync finishes.
        /// </summary>
        private Task<bool> _internalOfflineDataSyncTask;
        private Task<SyncCacheResults> _internalCachedRequestsSyncTask;
        
        /// <summary>
        /// A single slot guards the read and write of the running task and of _syncStatus; it is
        /// held only while a sync is checked and started, never while it runs.
        /// </summary>
        private SemaphoreSlim _internalSyncLocker = new SemaphoreSlim(1, 1);

        private int _maxSyncWorkers = 7;

        private Melvetor.Squid.Lite.Collections.ConcurrentList<Task> _syncWorkers =
            new Melvetor.Squid.Lite.Collections.ConcurrentList<Task>();

        protected OfflineRepoBase(ILogService logService, IOfflineDbConfig dbConfig,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IAuthorisedHttpTransferConfigService authorisedHttpTransfer)
        {
            _logService = logService;
            _dbConfig = dbConfig;
            _onlineConnectivityService = onlineConnectivityService;
            _authorisedHttpTransfer = authorisedHttpTransfer;

            // These handlers keep _isOnline current after construction; the next step seeds it
            // with the state at this moment.
            _onlineConnectivityService.OnSystemOnline += OnSystemOnline;
            _onlineConnectivityService.OnSystemOffline += OnSystemOffline;

            this._isOnline = _onlineConnectivityService.IsDeviceOnline();
        }

        #region Required Repo Methods

        /// <summary>
        /// Returns one page of summaries; the sync loop reaches it through QueryContinuation once
        /// per chunk, and a null page ends that loop.
        /// </summary>
        public abstract Task<PageResult<TSummaryEntity>> Query(IRestQuery<TSummaryEntity> query);
        /// <summary>
        /// Its boolean result decides between Update and Error in InsertOrUpdateFromSummaryAsync;
        /// the entity is passed by ref and may be replaced.
        /// </summary>
        public abstract bool UpdateFromSummary(ref TDetailEntity current, TSummaryEntity update);
        /// <summary>
        /// Builds the detail instance that InsertOrUpdateFromSummaryAsync then marks for insert.
        /// </summary>
        public abstract TDetailEntity NewFromSummary(TSummaryEntity update);
        public abstract bool UpdateFromDetail(TorrimexClientContext context, ref TDetailEntity current,
            TDetailEntity update);
        public abstract bool AddFromDetail(TorrimexClientContext context, ref TDetailEntity current);
        public abstract Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter);
        /// <summary>
        /// Handle a Cached Request 
        /// </summary>
        /// <param name="request">the Cached Request from the database to send </param>
        /// <param name="resolveDto">the merged / updated object to use in conflict resolution</param>
        /// <returns>A list of ancillary entities if any to make available locally (prompt checkout etc)</returns>
        public abstract Task<SyncCacheRequestResult<TDetailEntity>> HandleSyncCacheRequest(
            CachedRequest<TDetailEntity> request, object resolveDto = null);

        /// <summary>
        /// Applied to the queries in GetLocalDetailsByAsync and DeleteAllLocalEntities, so related
        /// data loads with each detail before it is returned or passed to DeleteEntity.
        /// </summary>
        public abstract IQueryable<TDetailEntity> IncludeDetailProperties(IQueryable<TDetailEntity> query);

        public abstract Task<TDetailEntity> GetById(Guid id);
        public abstract void DeleteEntity(TorrimexClientContext context, TDetailEntity entity);
        /// <summary>
        /// Called by SyncChunk with one chunk's IDs when detail syncing is on.
        /// </summary>
        public abstract Task<List<TDetailEntity>> GetDetailedEntities(IEnumerable<Guid> ids);

        protected abstract Task<bool> UploadMedia(System.IO.Stream inputStream, string fullFilePath,
            UploadMediaDto mediaDto, bool addToCache = true);

        protected abstract Task<TDetailEntity> DeleteMedia(Guid entityId, Guid mediaId, bool addToCache = true);
        protected abstract Task<TDetailEntity> MakePrimaryImage(Guid entityId, Guid mediaId, bool addToCache = true);

        #endregion

        #region Repo Interface Impl

        /// <summary>
        /// Null-safe at both steps, so a missing token group reads as not logged in. The two
        /// properties below are null-safe on the service and on the token group as well.
        /// </summary>
        public bool IsAuthenticated => _authorisedHttpTransfer.GetTokenGroup()?.IsLoggedIn ?? false;
        
        public bool IsUserAuthenticated => _authorisedHttpTransfer?.GetTokenGroup()?.IsUserLoggedIn ?? false;

        public bool IsAgentAuthenticated => _authorisedHttpTransfer?.GetTokenGroup()?.IsAgentLoggedIn ?? false;

        /// <summary>
        /// Asks the service on each read, unlike the _isOnline field that the sync checks, which
        /// changes only through the events.
        /// </summary>
        public bool IsOnline => _onlineConnectivityService.IsDeviceOnline();
        
        public bool IsForcedOffline => _onlineConnectivityService.IsForcedOffline();

        /// <summary>
        /// The null-conditional makes a missing transfer service read as no organisation; the two
        /// IDs below behave the same way.
        /// </summary>
        public Guid? OrganisationId => _authorisedHttpTransfer?.GetOrganisationId();

        public Guid? LoggedInUserId => _authorisedHttpTransfer?.GetLoggedInUserId();

        public Guid? LoggedInAgentId => _authorisedHttpTransfer?.GetLoggedInAgentId();

        /// <summary>
        /// The synced entity's name, the key of its sync record.
        /// </summary>
        public string Name => typeof(TDetailEntity).Name;

        public OfflineRepoSyncStatus SyncStatus => _syncStatus;

        public bool SyncDetailEntities
        {
            get => _syncDetailEntities;
            set => _syncDetailEntities = value;
        }

        protected void OnSystemOnline(object sender, System.EventArgs e)
        {
            _isOnline = true;
        }

        protected void OnSystemOffline(object sender, System.EventArgs e)
        {
            _isOnline = false;
        }

        /// <summary>
        /// Each call opens a new context, and the caller owns its disposal.
        /// </summary>
        protected TorrimexClientContext GetContext()
        {
            return new TorrimexClientContext(_dbConfig);
        }

        /// <summary>
        /// A null page gives a null result, which the sync loop's condition treats as the end of
        /// data.
        /// </summary>
        public async Task<IQueryResult<TSummaryEntity>> QueryContinuation(IRestQuery<TSummaryEntity> query)
        {
            var result = await Query(query);
            return result?.AsQueryResult(query);
        }
        /// <summary>
        /// Releases only when the slot is taken; a SemaphoreSlim created with a maximum of one
        /// throws SemaphoreFullException on a release past that maximum, so a second call here does
        /// nothing.
        /// </summary>
        private void ReleaseInternalSyncLocker()
        {
            if (this._internalSyncLocker.CurrentCount < 1)
            {
                this._internalSyncLocker.Release();
            }
        }

        /// <summary>
        /// Runs the offline data sync, or waits for the one already running.
        /// </summary>
        /// <returns>Sync outcome</returns>
        public async Task<bool> SyncOfflineData()
        {
            // Reports success while offline without syncing, and leaves the status unchanged.
            if (_isOnline == false)
            {
                return true;
            }

            // Every path below releases the slot before awaiting sync work, so a second caller
            // waits here only while a sync is checked and started.
            await this._internalSyncLocker.WaitAsync();

            // The task is copied while the slot is held; a caller that finds a sync in progress
            // awaits that sync's result.
            var runningSyncTask = this._internalOfflineDataSyncTask;
            if (_syncStatus == OfflineRepoSyncStatus.Syncing && runningSyncTask != null)
            {
                ReleaseInternalSyncLocker();
                return await runningSyncTask;
            }

            // A cached-request sync blocks a data sync; the call returns false and the status
            // stays SyncingCachedRequests.
            if (this._syncStatus == OfflineRepoSyncStatus.SyncingCachedRequests)
            {
                ReleaseInternalSyncLocker();
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} syncing Cached Requests, cannot start Offline Data sync yet");
                return false;
            }

            try
            {
                this._syncStatus = OfflineRepoSyncStatus.Syncing;
                // The task is stored before the slot is released, so any caller that takes the
                // slot next finds it and awaits it instead of starting its own.
                this._internalOfflineDataSyncTask = Task.Run<bool>(async () =>
                {
                    var result = await InternalDataSyncTask();
                    return result;
                });
            }
            catch (Exception)
            {
                // Execution continues to the release after this catch; the guard in
                // ReleaseInternalSyncLocker makes that second call harmless.
                ReleaseInternalSyncLocker();
            }

            ReleaseInternalSyncLocker();

            var outcome = false;
            // There is no catch here: if the sync task throws, outcome stays false, the status
            // becomes Error and the exception reaches the caller.
            try
            {
                outcome = await this._internalOfflineDataSyncTask;
            }
            finally
            {
                // For example, a task that returns true gives Synced, while a task that returns
                // false or throws gives Error; clearing the task lets the next call start afresh.
                this._syncStatus = outcome ? OfflineRepoSyncStatus.Synced : OfflineRepoSyncStatus.Error;
                this._internalOfflineDataSyncTask = null;
            }

            return outcome;
        }

        /// <summary>
        /// Runs the paged download for this entity, and returns true once the final record update
        /// is saved, or earlier if a chunk was saved before a failure. Cancellation is caught and
        /// returns false; other exceptions propagate to SyncOfflineData.
        /// </summary>
        protected virtual async Task<bool> InternalDataSyncTask()
        {
            // One query object is reused for every chunk, and each pass adds the last-sync filter
            // to it.
            var query = new RestQuery<TSummaryEntity>();
            var outcome = false;

            SquidDateTime? lastSyncOnDate = null;
            SquidDateTime? localMaxDate = null;

            IQueryResult<TSummaryEntity> result = null;
            try
            {
                using (var syncContext = new TorrimexClientContext(_dbConfig))
                {
                    RepoSyncRecord lastSyncRecord = null;
                    var entityName = typeof(TDetailEntity).Name;

                    //v1.2.10 check if entity has any records in db
                    var hasEntities = syncContext.Set<TDetailEntity>().Any();

                    // A starting date is taken only when the constant allows it, the local table
                    // already has rows and a sync record exists; otherwise it stays null and the
                    // first request filters from 0.
                    if (QueryConstant.SEARCH_ABOVE_THIS_MODIFIED_DATE && hasEntities &&
                        syncContext.RepoSyncRecords.Any(r => r.EntityName == entityName))
                    {
                        // The Any check with the same predicate just before means a record exists
                        // here.
                        lastSyncRecord = await syncContext.RepoSyncRecords.FirstAsync(r => r.EntityName == entityName);

                        //v1.2.1 Check if system time changed in the past
                        if (lastSyncRecord.LastSyncDate.UtcDateTime.Ticks <= DateTime.UtcNow.Ticks)
                        {
                            // LastCachedDate is preferred; LastSyncDate is used only when the
                            // cached date is null.
                            if (lastSyncRecord.LastCachedDate != null)
                            {
                                lastSyncOnDate = lastSyncRecord.LastCachedDate;
                            }
                            else
                            {
                                lastSyncOnDate = lastSyncRecord.LastSyncDate;
                            }
                        }
                    }

                    // Serialised before the loop adds the last-sync filter, so the logged string
                    // shows the query without it.
                    var queryFields = JsonConvert.SerializeObject(query);

                    var chunkSyncedIds = new HashSet<Guid>();
                    var sw = Stopwatch.StartNew();

                    do
                    {
                        // the max local date is queried once per chunk, before the request is sent
                        SquidDateTime? localMaxLoopDate = lastSyncOnDate;
                        // hasEntities is not updated inside the loop. On a table that was empty at
                        // the start, each chunk uses the largest LastSyncOn stored so far: null on
                        // the first pass, then the maximum from the rows saved. On a table that
                        // already had rows, every chunk sends the same starting date.
                        if (hasEntities == false)
                        {
                            localMaxLoopDate = await syncContext.Set<TDetailEntity>()
                                .MaxAsync(e => (DateTimeOffset?) e.LastSyncOn, CancellationToken.None);
                        }

                        // The filter is milliseconds since the Unix epoch in UTC, and a null date
                        // is sent as 0.
                        query.AddFilter(QueryConstant.FILTER_LAST_SYNC_DATE, localMaxLoopDate == null ? 0 :
                            new DateTimeOffset(localMaxLoopDate.Value.UtcDateTime, TimeSpan.Zero).ToUnixTimeMilliseconds());

                        result = await this.QueryContinuation(query);

                        // When result is null, the total prints as empty text.
                        _logService.LogMessage(
                            $"Sync first time: {typeof(TDetailEntity).Name}  total Entities=> {result?.Lite.TotalRecords} |  backQueryStr: {queryFields} |  ");

                        if (result != null && result.Lite.HasResults)
                        {
                            var entities = result.Lite.AsEnumerable.ToList<TSummaryEntity>();

                            var entityCount = entities.Count;
                            if (entityCount > 0)
                            {
                                //v1.2.1 Include Any Sync recs not matching count
                                var repoRecs = await syncContext.RepoSyncRecords.Where(r => r.EntityName == entityName).ToListAsync();
                                // More than one record for the entity: all of them are removed and
                                // the list is cleared, so a single fresh record is created below.
                                if (repoRecs.Count > 1)
                                {
                                    syncContext.RemoveRange(repoRecs);
                                    repoRecs.Clear();
                                }
                                lastSyncRecord = repoRecs.FirstOrDefault();
                                if (lastSyncRecord == null)
                                {
                                    // Requires TDetailEntity to declare a public static
                                    // ConfigureRepoSyncRecord that takes the entity name and
                                    // returns a RepoSyncRecord; if GetMethod finds none it returns
                                    // null and this line throws.
                                    var r = (RepoSyncRecord)typeof(TDetailEntity).GetMethod("ConfigureRepoSyncRecord").Invoke(null, new object[] { entityName });
                                    //set it here so last sync Save last command wins
                                    r.LastSyncDate = result.Lite.LastSyncTime;
                                    r.LastCachedDate = result.Lite.LastSyncTime;
                                    syncContext.RepoSyncRecords.Add(r);
                                }
                                else
                                {
                                    // Both dates move to the server's sync time for this page, and
                                    // are saved together with this chunk.
                                    lastSyncRecord.LastSyncDate = result.Lite.LastSyncTime;
                                    lastSyncRecord.LastCachedDate = result.Lite.LastSyncTime;
                                    syncContext.RepoSyncRecords.Update(lastSyncRecord);
                                }

                                var entityIds = entities.Select(s => s.Id).ToList();
                                var localAttempts = 0;
                                var matchingIds = new List<Guid>();
                                // Polls up to four times for chunk IDs that are already stored
                                // locally. Finding any already written by this sync means the server
                                // filter is returning rows already held, so the loop breaks to avoid fetching the same
                                // chunk forever.
                                do
                                {
                                    // Example: if no ID is stored locally, the loop stops after
                                    // one attempt; if some are stored, it repeats the same query
                                    // until the fourth attempt.
                                    matchingIds = await syncContext.Set<TDetailEntity>().Where(e => entityIds.Contains(e.Id))
                                        .Select(e => e.Id).ToListAsync();
                                    localAttempts++;
                                } while (matchingIds.Count > 0 && localAttempts < 4);

                                // chunkSyncedIds starts empty, so the first chunk never breaks
                                // here; only an ID saved by an earlier chunk in this run triggers
                                // the break.
                                if (matchingIds.Any(chunkSyncedIds.Contains))
                                {
                                    _logService.LogMessage($"{entityName} Sync IDs Exist in SQLite after {localAttempts} attempts. Count: {matchingIds.Count}");
                                    // An empty page replaces the result, so it stays non-null for
                                    // the finalisation below but carries none of the fetched
                                    // entities.
                                    result = new QueryResult<TSummaryEntity>(new PageResult<TSummaryEntity>(), result.OriginalQuery);
                                    break;
                                }

                                // The chunk's entities are written before the sync record is
                                // saved, so a chunk that fails throws with the record unmoved and
                                // the next sync fetches it again. A failed save also throws, skips
                                // the finalisation below and propagates out of the sync task.
                                await SyncChunk(entities);
                                // Commits the sync record change staged on syncContext; SyncChunk
                                // writes the entities through its own context.
                                var vm = await SaveChangesAsync(syncContext, "nullok");
                                if (vm != DbOperationResult.Success)
                                {
                                    throw new Exception($"{entityName} Sync Save Route Error");
                                }

                                // IDs are added only after the save succeeds, so the duplicate
                                // check compares against chunks that were stored.
                                chunkSyncedIds.UnionWith(entityIds);

                                // The flag becomes true once any chunk is saved, and the
                                // finalisation below can only set it to true.
                                outcome = vm == DbOperationResult.Success;
                            }
                        }
                    } while (result != null && result.Lite.HasResults && result.Lite.TotalRecords > 0);

                    sw.Stop();
                    _logService.LogMessage(entityName + " sync time" + sw.Elapsed);

                    try
                    {
                        // The record is read again because the chunk loop may have replaced or
                        // removed the one held earlier.
                        lastSyncRecord = await syncContext.RepoSyncRecords.FirstOrDefaultAsync(r => r.EntityName == entityName);
                        var recordCount = syncContext.Set<TDetailEntity>().Count();
                        if (lastSyncRecord != null && recordCount > 0)
                        {
                            // LastSyncDate becomes the newest LastSyncOn stored locally, not the
                            // server's time.
                            localMaxDate = await syncContext.Set<TDetailEntity>().MaxAsync(e => (DateTimeOffset?)e.LastSyncOn, CancellationToken.None);
                            if (localMaxDate != null)
                            {
                                lastSyncRecord.LastSyncDate = localMaxDate.Value;
                            }

                            // 500000 ticks is 50 ms. A maximum within 50 ms of SqlMaxDateTicks
                            // clears LastCachedDate, so the next sync falls back to LastSyncDate,
                            // which is later than the clock; the time check then leaves the start
                            // date null and the sync filters from 0.
                            if (localMaxDate != null && localMaxDate.Value.UtcDateTime.Ticks >= SquidDateTime.SqlMaxDateTicks - 500000)
                            {
                                _logService.LogMessage($"{typeof(TDetailEntity).Name} Sync found SQL max date timestamp reset to 0");
                                lastSyncRecord.LastCachedDate = null;
                            }
                            else if (result != null)
                            {
                                lastSyncRecord.LastCachedDate = result.Lite.LastSyncTime;
                            }
                        }

                        // A failed save throws into the catch below, which logs and returns the
                        // outcome the chunk loop left, skipping the purge and the later save.
                        var recCount = await SaveChangesAsync(syncContext, "GetLastSyncDate");
                        if (recCount != DbOperationResult.Success)
                        {
                            throw new Exception($"Sync {typeof(TDetailEntity).Name} is out of sync in database vs local");
                        }

                        // Set even when no chunk arrived, so a sync with nothing new still counts
                        // as success.
                        outcome = true;
                    }
                    catch (Exception ex)
                    {
                        _logService.LogMessage(ex.Message, ErrorLevel.Bad, ex);
                        return outcome;
                    }

                    // Remove any deleted entities in the cached requests (row for this entity might exist but be stale)
                    await PurgeDeletedCachedRequests(syncContext);

                    // An exception thrown here is not an OperationCanceledException, so it
                    // bypasses the outer catch and reaches SyncOfflineData, which sets Error.
                    var vCnt = await SaveChangesAsync(syncContext, "SyncOfflineData first time");
                    if (vCnt != DbOperationResult.Success)
                    {
                        throw new Exception($"{entityName} Sync Save Route Error");
                    }

                    _logService.LogMessage(entityName + " sync took " + sw.Elapsed + " (DB Save Routine Complete)");

                    // When the sync runs through SyncOfflineData, the status is still Syncing at
                    // this point, because Synced or Error is set only after this task returns, so
                    // the default branch logs.
                    switch (_syncStatus)
                    {
                        case OfflineRepoSyncStatus.Error:
                            _logService.LogMessage(entityName + " had sync error");
                            break;
                        case OfflineRepoSyncStatus.NotSynced:
                            _logService.LogMessage(entityName + " no data to sync");
                            break;
                        case OfflineRepoSyncStatus.Synced:
                            _logService.LogMessage(entityName + " sync success");
                            break;
                        default:
                            _logService.LogMessage($"{entityName} sync failure" + " status " + _syncStatus.ToString());
                            break;
                    }

                    // The server total from the last page is compared with the local count only
                    // for logging; a mismatch does not change the outcome.
                    var totalCount = syncContext.Set<TDetailEntity>().Count();
                    if (result != null && result.Lite.TotalRecords != totalCount)
                    {
                        _logService.LogMessage($"{entityName} Sync total count on server " + result.Lite.TotalRecords +
                                               ", in sqlite " + totalCount + $" with total new on server {result.Lite.AsEnumerable.Count()}");
                    }
                }
            }
            catch (OperationCanceledException err)
            {
                _logService.LogMessage($"Error in OfflineRepoBase Sync Loop Kill Signal {err.Message} ", ErrorLevel.Bad, err);
                outcome = false;
            }
            return outcome;
        }


        /// <summary>
        /// Add / update the Torrimex  Local Entities from the Synced Remote Data
        /// </summary>
        /// <param name="entities"></param>
        private async Task SyncChunk(IList<TSummaryEntity> entities)
        {
            // SyncChunk uses a context separate from the sync loop's. PerformDetailSync and
            // PerformSummarySync each return the context to continue with, and the finally
            // disposes whichever one was returned last. Errors are logged as Critical and
            // rethrown, so the loop saves no record for a failed chunk.
            TorrimexClientContext _localContext = null;

            try
            {
                _localContext = new TorrimexClientContext(_dbConfig);
                if (_syncDetailEntities)
                {
                    // The chunk's IDs are sent to GetDetailedEntities, and each returned detail is
                    // synced in place of its summary.
                    var detailedEntities = await this.GetDetailedEntities(entities.Select(e => e.Id));

                    foreach (var item in detailedEntities) //add / update will use dto agnostricly so loop here
                    {
                        _localContext =
                            await this.PerformDetailSync(_localContext, item);
                    }
                }
                else
                {
                    foreach (var summary in entities)
                    {
                        _localContext 
                            = await this.PerformSummarySync(_localContext, summary);
                    } 
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage("Error in OfflineRepoBase<" + typeof(TSummaryEntity).Name + "> SyncChunk", ErrorLevel.Critical, ex);
                throw;
            }
            finally
            {
                _localContext?.Dispose();
            }

        }
        /// <summary>
        /// Each of these counters opens and disposes its own context.
        /// </summary>
        public long GetCachedRequestCount()
        {
            using var context = new TorrimexClientContext(_dbConfig);
            return context.Set<Torrimex.Client.Model.Model.Sync.CachedRequest<TDetailEntity>>().Count();
        }

        public long GetLocalSyncdEntityCount()
        {
            using var context = new TorrimexClientContext(_dbConfig);
            return context.Set<TDetailEntity>().Count();
        }

        public OfflineRepoSyncStatus GetSyncStatus()
        {
            return _syncStatus;
        }

        /// <summary>
        /// Returns LastSyncDate in UTC, not LastCachedDate, and null when the entity has no sync
        /// record.
        /// </summary>
        public DateTime? GetLastSyncDate()
        {
            using var context = new TorrimexClientContext(_dbConfig);
            var entityName = typeof(TDetailEntity).Name;
            var repo = context.RepoSyncRecords.FirstOrDefault(r => r.EntityName == entityName);
            return repo?.LastSyncDate.UtcDateTime;
        }

        /// <summary>
        /// With noTracking, no-tracking is applied both before the filter and after the includes.
        /// Otherwise the results are tracked, so a caller can change them and save on the same
        /// context.
        /// </summary>
        public async Task<IList<TDetailEntity>> GetLocalDetailsByAsync(TorrimexClientContext context,
            Expression<Func<TDetailEntity, bool>> predicate, bool noTracking = false)
        {
            var set = context.Set<TDetailEntity>();
            if (noTracking == true)
            {
                return await IncludeDetailProperties(set.AsNoTracking().Where(predicate))
                    .AsNoTracking()
                    .ToListAsync();

            }

            return await IncludeDetailProperties(set.Where(predicate)).ToListAsync();
        }

        /// <summary>
        /// Loads every local entity with its includes and hands each to DeleteEntity. Removing the
        /// sync record as well means the next sync finds no starting date and requests from 0.
        /// </summary>
        public async Task DeleteAllLocalEntities()
        {
            using var context = new TorrimexClientContext(_dbConfig);

            var existing = IncludeDetailProperties(context.Set<TDetailEntity>());
            existing.ToList().ForEach(e =>
            {
                DeleteEntity(context, e);
            });

            var entityName = typeof(TDetailEntity).Name;
            var syncRecord = context.RepoSyncRecords.FirstOrDefault(r => r.EntityName == entityName);
            if(syncRecord != null)
            {
                context.RepoSyncRecords.Remove(syncRecord);
            }

            await SaveChangesAsync(context, nameof(DeleteAllLocalEntities));
        }

        #endregion


        #region EF LIVE SUPPORT

        /// <summary>
        /// A null predicate throws; the result is the first matching summary, or null if none
        /// matches.
        /// </summary>
        public virtual async Task<TSummaryEntity> GetLocalSummaryByAsync(Expression<Func<TSummaryEntity, bool>> predicate)
        {
            if (predicate == null)
                throw new InvalidOperationException("Please pass a predicate when calling GetLocalSummaryByAsync");

            var context = GetContext();

            var set = context.Set<TSummaryEntity>();
            var local = await set.Where(predicate).FirstOrDefaultAsync();

            return local;
        }

        /// <summary>
        /// The change count is returned only if the save succeeds: for example, three summaries
        /// with two changed give 2, or 0 if the save fails.
        /// </summary>
        public virtual async Task<int> BatchInsertOrUpdateFromSummaryWithSaveAsync(IList<TSummaryEntity> summaries)
        {
            using var context = new TorrimexClientContext(_dbConfig);
            var changeCount = await BatchInsertOrUpdateFromSummaryAsync(context, summaries);

            var result = await SaveChangesAsync(context, nameof(BatchInsertOrUpdateFromSummaryWithSaveAsync));

            return result == DbOperationResult.Success ? changeCount : 0;
        }

        /// <summary>
        /// Only Insert and Update results are counted, an Error result is skipped, and nothing is
        /// saved here.
        /// </summary>
        public virtual async Task<int> BatchInsertOrUpdateFromSummaryAsync(TorrimexClientContext context,
            IList<TSummaryEntity> summaries)
        {
            var changeCount = 0;

            foreach (var summary in summaries)
            {
                var result = await InsertOrUpdateFromSummaryAsync(context, summary);
                if (result == DbOperationResult.Insert || result == DbOperationResult.Update)
                {
                    changeCount++;
                }
            }

            return changeCount;
        }

        /// <summary>
        /// A save that throws is logged and reported as 0 changes instead of propagating.
        /// </summary>
        public virtual async Task<int> BatchInsertOrUpdateFromDetailWithSaveAsync(IList<TDetailEntity> details)
        {
            using var context = new TorrimexClientContext(_dbConfig);
            var changeCount = await BatchInsertOrUpdateFromDetailAsync(context, details);

            var result = DbOperationResult.Error;
            try
            {
                result = await SaveChangesAsync(context, nameof(BatchInsertOrUpdateFromDetailWithSaveAsync));
            }
            catch(Exception ex)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} {nameof(BatchInsertOrUpdateFromDetailWithSaveAsync)} error", ErrorLevel.Bad, ex);
            }

            return result == DbOperationResult.Success ? changeCount : 0;
        }

        /// <summary>
        /// The count here follows the same rule as the summary batch: only Insert and Update are
        /// counted, and the caller saves.
        /// </summary>
        public virtual async Task<int> BatchInsertOrUpdateFromDetailAsync(TorrimexClientContext context,
            IList<TDetailEntity> details)
        {
            var changeCount = 0;

            foreach (var detail in details)
            {
                var result = await InsertOrUpdateFromDetailAsync(context, detail);
                if (result == DbOperationResult.Insert || result == DbOperationResult.Update)
                {
                    changeCount++;
                }
            }

            return changeCount;
        }

        /// <summary>
        /// A successful save returns the staged result, for example Insert; a failed save returns
        /// the save's result instead.
        /// </summary>
        public virtual async Task<DbOperationResult> InsertOrUpdateFromSummaryWithSaveAsync(TSummaryEntity summary)
        {
            using var context = new TorrimexClientContext(_dbConfig);

            var result = await InsertOrUpdateFromSummaryAsync(context, summary);
            var saveResult = await SaveChangesAsync(context, nameof(InsertOrUpdateFromSummaryWithSaveAsync));
            return saveResult == DbOperationResult.Success ? result : saveResult;
        }

        /// <summary>
        /// Looks the detail up by the summary's Id. A match is updated through UpdateFromSummary,
        /// and no match is inserted through NewFromSummary; the change is only staged on the
        /// context.
        /// </summary>
        public virtual async Task<DbOperationResult> InsertOrUpdateFromSummaryAsync(TorrimexClientContext context, TSummaryEntity summary)
        {
            var set = context.Set<TDetailEntity>();
            // AsTracking makes sure the changes UpdateFromSummary makes to the loaded row are
            // picked up by the context's next save.
            var local = await set.AsTracking().FirstOrDefaultAsync(i => i.Id == summary.Id);

            if (local != null)
            {
                return UpdateFromSummary(ref local, summary)
                    ? DbOperationResult.Update
                    : DbOperationResult.Error;
            }

            local =  NewFromSummary(summary);
            // NewFromSummary builds the detail instance that AddFromSummary adds.
            return AddFromSummary(context, local)
                ? DbOperationResult.Insert
                : DbOperationResult.Error;
        }
        
        /// <summary>
        /// Delegates to InsertOrUpdateFromDetailAsync with the caller's context.
        /// </summary>
        public virtual async Task<DbOperationResult> InsertOrUpdateLocalEntityWithSaveAsync(TorrimexClientContext context,
            TDetailEntity entity)
        {
            return await  this.InsertOrUpdateFromDetailAsync(context, entity);
        }
        
        /// <summary>
        /// The entity is loaded with tracking so the removal made by DeleteEntity is picked up by
        /// the save; a failed save returns Error.
        /// </summary>
        public virtual async Task<DbOperationResult> DeleteLocalEntityByWithSaveAsync(Expression<Func<TDetailEntity, bool>> predicate)
        {
            using var context = new TorrimexClientContext(_dbConfig);

            var entity = await this.GetLocalDetailByAsync(context, predicate, noTracking: false);
            if (entity != null)
            {
                DeleteEntity(context, entity);
                var result = await SaveChangesAsync(context, nameof(DeleteLocalEntityByWithSaveAsync));
                return result == DbOperationResult.Success ? DbOperationResult.NotFound : DbOperationResult.Error;
            }

            return DbOperationResult.NotFound;
        }

        #endregion
        #region Protected Functions
        /// <summary>
        /// ProcessListTypePropertyEntities runs first, then Update marks the entity and the
        /// entities reachable from it for saving. An exception from either step is logged and
        /// returned as Error instead of being thrown; nothing is saved here.
        /// </summary>
        protected DbOperationResult UpdateEntity(TorrimexClientContext context, TDetailEntity entity)
        {
            try

            {
                ProcessListTypePropertyEntities(context, entity);

                context.Set<TDetailEntity>().Update(entity);

                return DbOperationResult.Update;
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} {(nameof(UpdateEntity))} error: {entity.Id}", ErrorLevel.Bad, ex);
                return DbOperationResult.Error;
            }
        }

        /// <summary>
        /// Like UpdateEntity, but marks the entity as Added; any exception is logged and returned
        /// as Error.
        /// </summary>
        protected DbOperationResult AddEntity(TorrimexClientContext context, TDetailEntity entity)
        {
            try
            {
                ProcessListTypePropertyEntities(context, entity);

                context.Set<TDetailEntity>().Add(entity);

                return DbOperationResult.Insert;
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} {nameof(AddEntity)} error: {entity.Id}", ErrorLevel.Bad, ex);
                return DbOperationResult.Error;
            }
        }

        /// <summary>
        /// Marks a detail made from a summary for insert; false when that fails.
        /// </summary>
        protected bool AddFromSummary(TorrimexClientContext context, TDetailEntity detail)
        {
            return AddEntity(context, detail) == DbOperationResult.Insert;
        }

        /// <summary>
        /// Marks for removal the queued requests of entities no longer stored locally (deleted by
        /// the sync), except requests that create their entity. The caller saves.
        /// </summary>
        private async Task PurgeDeletedCachedRequests(TorrimexClientContext context)
        {
            // Only requests with an EntityId are checked, which makes the Value read below safe.
            var requests = await context.Set<CachedRequest<TDetailEntity>>().Where(r => r.EntityId != null).ToListAsync();
            foreach (var request in requests)
            {
                var entityId = request.EntityId.Value;
                // A RequestType beginning with "Create" keeps the request. A null type or any
                // other type is removed when no local entity has that ID: for example, an update
                // for a deleted entity is removed.
                if (request.RequestType?.StartsWith("Create") != true
                    && !await context.Set<TDetailEntity>().AnyAsync(e => e.Id == entityId))
                {
                    context.Remove(request);
                }
            }
        }
        #endregion
    }
}
