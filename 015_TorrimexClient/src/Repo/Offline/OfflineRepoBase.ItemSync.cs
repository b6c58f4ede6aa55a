/*
 * Copies remote changes into the local store in pages and then applies remote deletions.
 * SyncItemsAsync pages through summaries changed since the entity's RepoSyncRecord date and hands
 * each page to a background worker in _syncWorkers, capped at _maxSyncWorkers. Each worker runs
 * OfflineProcessEntitiesAsync, which saves every item through OfflineSaveItemAsync on one context
 * of its own. After all pages finish, deletions are applied in chunks and the sync date is stored.
 * Any fault, including one rethrown by a worker, makes the sync return false and sets the error
 * status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Repo.Offline
{
    public abstract partial class OfflineRepoBase<TSummaryEntity, TDetailEntity> : IBaseOfflineRepo
        where TSummaryEntity : EntityDtoBase
        where TDetailEntity : TSummaryEntity
    {
        /// <summary>
        /// Synchronizes local items with the remote repository.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task<bool> SyncItemsAsync()
        {
            // Declared outside the try so the finally block can dispose whichever context is
            // current, since the delete phase replaces it.
            TorrimexClientContext context = null;
            try
            {
                context = new TorrimexClientContext(_dbConfig);
                var entityName = typeof(TDetailEntity).Name;
                var repoSyncRecord = context.RepoSyncRecords.FirstOrDefault(r => r.EntityName == entityName);
                // Captured before any fetch, so items changed remotely while this sync runs are
                // still newer than the stored date next time.
                var utcNow = DateTimeOffset.UtcNow;

                var query = QueryBuilder<TSummaryEntity>.NewQuery()
                    .Take(_dbConfig.SyncBatchSize > 0 ? _dbConfig.SyncBatchSize : 100)
                    .OrderBy(e => e.DateLastModified);

                // With no sync record, the query has no date filter, so the first sync pulls every
                // entity.
                if (repoSyncRecord != null)
                    query = query
                            .Or(e => e.DateCreated, repoSyncRecord.LastSyncDate, ComparisonOperator.GreaterThan)
                            .Or(e => e.DateLastModified, repoSyncRecord.LastSyncDate, ComparisonOperator.GreaterThan);

                // The seed result only carries the built query as its continuation, so the first
                // loop pass fetches page one.
                IQueryResult<TSummaryEntity> updates = new QueryResult<TSummaryEntity>(null, query.Build(), null);
                while (true)
                {
                    updates = await QueryContinuation(updates.ContinuationQuery);

                    if (updates != null)
                    {
                        long chunkStart, chunkFinish;
                        if (updates.ContinuationQuery != null)
                        {
                            // For example, Skip 200 and Take 100 give the range 100 to 200.
                            chunkStart = updates.ContinuationQuery.Skip - updates.ContinuationQuery.Take;
                            chunkFinish = updates.ContinuationQuery.Skip;

                            _logService.LogMessage($"{typeof(TSummaryEntity).Name} Syncing {chunkStart} - {chunkFinish} of {updates.Count}", ErrorLevel.Debug);
                        }
                        else
                        {
                            // For the last page, Count 250 with 50 entities gives 200 to 250. If
                            // Entities is null, the difference is null and the start falls back to
                            // 0.
                            chunkStart = (updates.Count - updates.Entities?.Count).GetValueOrDefault();
                            chunkFinish = updates.Count.GetValueOrDefault();

                            _logService.LogMessage($"{typeof(TSummaryEntity).Name} Syncing {chunkStart} - {chunkFinish} of {updates.Count}", ErrorLevel.Debug);
                        }
                        
                        // When the pool is full, this blocks until one worker ends. GetResult
                        // rethrows that worker's exception, which ends the sync through the outer
                        // catch.
                        if (_syncWorkers.Count() >= _maxSyncWorkers)
                        {
                            var syncWorkersArray = _syncWorkers.ToArray();
                            var first = Task.WaitAny(syncWorkersArray);
                            if(first >= 0 && first < syncWorkersArray.Length)
                            {
                                var t = syncWorkersArray[first];
                                _syncWorkers.Remove(t);
                                t.GetAwaiter().GetResult();
                            }
                        }

                        // Copied into a local so the worker's lambda captures this page and not
                        // the variable reassigned by the next pass.
                        var entities = updates.Entities;
                        var syncTask = Task.Run(() => OfflineProcessEntitiesAsync(entities, chunkStart, chunkFinish));
                        _syncWorkers.Add(syncTask);
                    }

                    // On the last page, or when the fetch returned null, every remaining worker
                    // must finish before deletes run. WaitAll throws if any worker faulted.
                    if (updates?.ContinuationQuery == null && _syncWorkers.Count() > 0)
                    {
                        Task.WaitAll(_syncWorkers.ToArray());
                    }

                    if (updates?.ContinuationQuery == null)
                        break;
                }

                // Deletes are only fetched after an earlier sync, using its date in ticks.
                var deletedRefs = (repoSyncRecord != null ? await GetDeletedEntities(repoSyncRecord.LastSyncDate.Ticks) : null);
                if (deletedRefs != null)
                {
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} Syncing {deletedRefs.Count} deletes", ErrorLevel.Debug);

                    foreach (var chunk in deletedRefs.SplitList(_dbConfig.SyncBatchSize))
                    {
                        // Each delete chunk gets a fresh context, which keeps the tracked set
                        // small.
                        context?.Dispose();
                        context = new TorrimexClientContext(_dbConfig);
                        foreach (var id in chunk)
                        {
                            TDetailEntity item = null;
                            try
                            {
                                item = await GetLocalDetailByAsync(context, i => i.Id == id, false);

                                if (item != null)
                                {
                                    DeleteEntity(context, item);
                                    await SaveChangesAsync(context, $"Sync error (DeleteEntity): {id}");
                                }
                            }
                            catch (Exception e)
                            {
                                _logService.LogMessage($"{typeof(TSummaryEntity).Name} Sync error (DeleteEntity): {id}", ErrorLevel.Debug, e);

                                //Sometimes ChangeTracker will not let us delete due to error. This should reset it.
                                try
                                {
                                    await SaveChangesAsync(context, $"Sync error (DeleteEntity): {id}");
                                }
                                catch{}
                                // The context is replaced after a failure so later deletes don't
                                // inherit its tracked state.
                                context?.Dispose();
                                context = new TorrimexClientContext(_dbConfig);
                            }
                        }
                    }
                }

                if (repoSyncRecord == null)
                {
                    repoSyncRecord = new RepoSyncRecord()
                    {
                        EntityName = entityName
                    };
                    context.RepoSyncRecords.Add(repoSyncRecord);
                }
                else
                    repoSyncRecord = context.RepoSyncRecords.FirstOrDefault(r => r.EntityName == entityName);

                repoSyncRecord.LastSyncDate = utcNow;

                await SaveChangesAsync(context, "Error saving sync");
            }
            catch (Exception ex)
            {
                // Only this failure path sets the status here. A successful run leaves _syncStatus
                // unchanged.
                _syncStatus = OfflineRepoSyncStatus.Error;

                _logService.LogMessage($"{typeof(TSummaryEntity).Name} Sync error", ErrorLevel.Debug, ex);
                return false;
            }
            finally
            {
                context?.Dispose();
                // Clearing the workers here leaves the next sync starting with an empty pool, even
                // after a failure.
                _syncWorkers.Clear();
            }

            return true;
        }

        /// <summary>
        /// Saves one page of synced summaries (entities chunkStart to chunkFinish of the sync),
        /// fetched as details when SyncDetailEntities is set, on one context of its own.
        /// </summary>
        private async Task OfflineProcessEntitiesAsync(IList<TSummaryEntity> entities, long chunkStart, long chunkFinish)
        {
            TorrimexClientContext context = null;
            try
            {
                // With _syncDetailEntities set, full details are fetched for the page's ids.
                // Otherwise each summary is converted with NewFromSummary.
                var details = _syncDetailEntities
                    ? await GetDetailedEntities(entities.Select(e => e.Id))
                    : entities.Select(NewFromSummary).ToList();
                foreach (var detail in details)
                {
                    // The returned context is fed back in, so the first item creates it and the
                    // whole page shares it.
                    context = await OfflineSaveItemAsync(detail, true, context);
                }
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} Sync error in {chunkStart} - {chunkFinish}", ErrorLevel.Error, ex);
                // Rethrown so the worker task faults and SyncItemsAsync sees the error when it
                // awaits or waits on it.
                throw;
            }
            finally
            {
                context?.Dispose();
            }
        }

        /// <summary>
        /// Overwrites the stored item with the synced one and saves.
        /// </summary>
        private async Task OfflineOverwriteItemAsync(TDetailEntity item, TDetailEntity localItem, TorrimexClientContext context)
        {
            // localItem is passed by ref, so UpdateFromDetail may replace it before it is marked
            // updated.
            UpdateFromDetail(context, ref localItem, item);
            UpdateEntity(context, localItem);
            await SaveChangesAsync(context, $"Error overwriting sync item: {item.Id}");
        }

        /// <summary>
        /// Saves synchronized entity, delegates to Overwrite if item exists.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <returns>The context used to save the item.</returns>
        protected async Task<TorrimexClientContext> OfflineSaveItemAsync(TDetailEntity item, bool allowResync = true, TorrimexClientContext _localContext = null)
        {
            try
            {
                // The caller owns a passed-in context. A context created here is handed back
                // through the return value for reuse and disposal.
                if(_localContext == null)
                    _localContext = new TorrimexClientContext(_dbConfig);

                TDetailEntity localItem = await GetLocalDetailByAsync(_localContext, i => i.Id == item.Id, false);

                if (localItem == null)
                {
                    // An unknown id is inserted as given.
                    _localContext.Set<TDetailEntity>().Add(item);
                    await SaveChangesAsync(_localContext, $"Error Saving sync item: {typeof(TDetailEntity)}");

                }
                else
                {
                    // Equal DateLastModified values are taken as unchanged, so no write happens.
                    if (localItem.DateLastModified != item.DateLastModified)
                    {
                        await OfflineOverwriteItemAsync(item, localItem, _localContext);
                    }
                }

                return _localContext;
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} Sync error: {item.Id}", ErrorLevel.Error, ex);
                // Rethrown after logging so the page's worker fails as well.
                throw;
            }
        }
    }
}
